/*
 * Serves whole files from the current user's data folder. ProcessRequest maps the URL to a path in
 * that folder, strips any fragment and query, and opens the file if it lies inside the folder.
 * GetResponseHeaders answers 200 with the file size, or 404 when no stream was opened.
 * ReadResponse copies the file to CEF in chunks, and ResourceLoadComplete closes the stream.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

using Chromium;
using Chromium.Event;

namespace MiraTec.ResourceHandler
{
    class UsersdataResourceHandler : GARDEVELResourceHandler
    {
        public UsersdataResourceHandler()
        {
            ReadResponse += new CfxReadResponseEventHandler(ReadResponseHandler);
            GetResponseHeaders += new CfxGetResponseHeadersEventHandler(GetResponseHeadersHandler);
            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
        }

        void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e)
        {
            // reset current bytes
            bytesDone = 0;

            string dirProjetPrismeAccess = PathHelper.GetUsersDataFolder(PathHelper.GetUsersDataRootFolder());
            string assemblyFolder = Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).ToString();

            string res = e.Request.Url.Remove(0, "http://localhost".Length + 10);
            res = Uri.UnescapeDataString(res);

            string path = dirProjetPrismeAccess + res;

            int lastSharpIndex = path.LastIndexOf("#");
            if (lastSharpIndex > 1)
            {
                path = path.Remove(lastSharpIndex, path.Length - lastSharpIndex);
            }

            // Unlike RangeResourceHandler, a query string is cut too, so "x.png?v=2" maps to the
            // file x.png.
            int questionMarkIndex = path.IndexOf("?");
            if (questionMarkIndex > 1)
            {
                path = path.Remove(questionMarkIndex, path.Length - questionMarkIndex);
            }

            requestedPath = path;

            // The resolved path must stay inside the users data folder; otherwise fileStream stays
            // null and the response is 404.
            if (IsInsideFolder(dirProjetPrismeAccess, path) && System.IO.File.Exists(path))
            {
                // A file that cannot be opened (locked, access denied) leaves the stream null: 404.
                try
                {
                    fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }

            e.SetReturnValue(true);
            e.Callback.Continue();       
        }

        void GetResponseHeadersHandler(Object sender, CfxGetResponseHeadersEventArgs e)
        {
            if (fileStream != null)
            {
                e.ResponseLength = fileStream.Length;
                e.Response.Status = 200;
                e.Response.StatusText = "OK";
            }
            else
            {
                e.ResponseLength = 0;
                e.Response.Status = 404;
                e.Response.StatusText = "Not Found";
            }
        }

        void ReadResponseHandler(Object sender, CfxReadResponseEventArgs e)
        {
            if (fileStream == null)
            {
                e.SetReturnValue(false);
                return;
            }

            // Sends the remaining bytes, capped at BytesToRead; for example, 5000 bytes with
            // BytesToRead 4096 go out as 4096 then 904.
            int numBytes = (int)fileStream.Length - bytesDone;
            if (numBytes > e.BytesToRead)
                numBytes = e.BytesToRead;

            // The buffer is reused across calls and grown only when a chunk needs more room.
            if (buffer == null || buffer.Length < numBytes)
                buffer = new byte[numBytes];

            fileStream.Read(buffer, 0, numBytes);

            Marshal.Copy(buffer, 0, e.DataOut, numBytes);
            e.BytesRead = numBytes;
            bytesDone += numBytes;

            e.SetReturnValue(true);
        }

        /// <summary>
        /// The folder gets a trailing separator so a sibling folder sharing its name as a prefix is
        /// rejected; the comparison ignores case, and any path exception counts as outside.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                string fullFolder = Path.GetFullPath(folder + Path.DirectorySeparatorChar);
                if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    fullFolder += Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override void ResourceLoadComplete()
        {
            if (fileStream != null)
                fileStream.Close();

            // Nulling the stream makes later reads return false.
            fileStream = null;
        }

        private int bytesDone; // number of bytes of the current file that are already written
        private byte[] buffer; // buffer to be handed to cef
        private FileStream fileStream;
        private string requestedPath;

    }
}
