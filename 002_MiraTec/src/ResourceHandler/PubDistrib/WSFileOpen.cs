/*
 * Opens a file from the user's data folder when the page asks, always answering with an empty 204.
 * The POST body is a JSON string holding a path, which is resolved against the users data folder.
 * The file is opened with its associated program only when the path stays inside that folder; if
 * starting it fails, Explorer opens with the file selected.
 */
using Chromium;
using Chromium.Event;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSFileOpen : GARDEVELResourceHandler
    {
        public WSFileOpen()
        {
            ProcessRequest += ProcessRequestHandler;
            GetResponseHeaders += GetResponseHeadersHandler;
            ReadResponse += ReadResponseHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            string postData = ReadPostData(e.Request);
            if (postData != null)
            {
                string filePath = JsonConvert.DeserializeObject<string>(postData);
                string usersDataFolder = PathHelper.GetUsersDataFolder(PathHelper.GetUsersDataRootFolder());
                // An absolute filePath replaces the folder entirely in Path.Combine, and ".."
                // parts remain, so the containment test below decides whether anything is opened.
                string cleanedPath = Path.Combine(usersDataFolder, filePath);
                if (IsInsideFolder(usersDataFolder, cleanedPath))
                {
                    try
                    {
                        Process.Start(new ProcessStartInfo(cleanedPath));
                    } catch(Exception)
                    {
                        Process.Start(new ProcessStartInfo("explorer.exe", $"/select,\"{cleanedPath}\""));
                    }
                }
            }
            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // Both paths are made absolute, and an empty base folder means the current directory.
            // The separator is appended so that a base of C:\data does not accept C:\database\x.
            // The comparison ignores case.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void GetResponseHeadersHandler(object sender, CfxGetResponseHeadersEventArgs e)
        {
            e.ResponseLength = 0;
            e.Response.Status = 204;
            e.Response.StatusText = "No Content";
        }

        private void ReadResponseHandler(object sender, CfxReadResponseEventArgs e)
        {
            // The response length is 0, so there is nothing to copy.
            e.SetReturnValue(true);
        }
    }
}
