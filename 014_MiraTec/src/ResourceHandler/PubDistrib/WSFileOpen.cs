/*
 * Opens a file from the users' data folder with whatever program the system associates with it.
 * The body is a JSON string holding a path relative to that folder. The path is made absolute and
 * started only when it still lies inside the folder. The headers always report an empty 204, and
 * ReadResponse returns true without writing data.
 */
using Chromium.Event;
using MiraTec.Download;
using MiraTec.ResourceHandler.Epub;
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
            String postData = ReadPostData(e.Request);
            if (postData != null)
            {
                // Expects a quoted JSON string such as "books/a.pdf", not a bare path.
                string relativePath = JsonConvert.DeserializeObject<string>(postData);
                string usersDataFolder = Path.GetFullPath(PathHelper.GetUsersDataFolder(PathHelper.GetUsersDataRootFolder()));
                string archivePath = Path.GetFullPath(Path.Combine(usersDataFolder, relativePath));

                // The comparison uses the folder plus a trailing separator and ignores case. With
                // folder C:\data, the path C:\data\x passes, while C:\data2\x and a path climbing
                // out with .. fail.
                if (archivePath.StartsWith(usersDataFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                {
                    ProcessStartInfo start = new ProcessStartInfo(archivePath);
                    Process.Start(start);
                }
            }

            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        private void GetResponseHeadersHandler(object sender, CfxGetResponseHeadersEventArgs e)
        {
            e.ResponseLength = 0;
            e.Response.Status = 204;
            e.Response.StatusText = "No Content";
        }

        private void ReadResponseHandler(object sender, CfxReadResponseEventArgs e)
        {
            e.SetReturnValue(true);
        }
    }
}
