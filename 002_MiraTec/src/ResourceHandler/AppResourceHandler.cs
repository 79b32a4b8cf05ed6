using System;
using System.Collections.Generic;
using Chromium;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace MiraTec.ResourceHandler
{
    class AppResourceHandler : GARDEVELResourceHandler
    {
        /// <summary>
        /// Running count of bytes already handed to Chromium; reset for each request and used to
        /// compute what remains.
        /// </summary>
        private int bytesDone;
        /// <summary>
        /// Reused across reads and only reallocated when a chunk needs more room than it has.
        /// </summary>
        private byte[] buffer;
        private FileStream fileStream;

        private string filePath;


        public AppResourceHandler()
        {   
            this.ReadResponse +=new Chromium.Event.CfxReadResponseEventHandler(ReadResponseHandler);
            this.GetResponseHeaders += new Chromium.Event.CfxGetResponseHeadersEventHandler(GetResponseHeadersHandler);
            this.ProcessRequest +=new Chromium.Event.CfxProcessRequestEventHandler(ProcessRequestHandler);
        }

        private void ProcessRequestHandler(object sender, Chromium.Event.CfxProcessRequestEventArgs e)
        {
            bytesDone = 0;

            string appPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString();

            string url = e.Request.Url.Remove(0, "http://localhost".Length); // Remove host

            // Chemin du fichier
            string path = appPath + url;

            // Enlever tout ce qui suit le dernier # dans l'url, appelé ancre
            int endIndex = path.LastIndexOf("#");
            if (endIndex > 1)
            {
                // Enlever le # aussi
                path = path.Remove(endIndex, path.Length - endIndex);
            }

            // Enlever les paramètres de l'url s'il y en a
            int indexOfParam = path.IndexOf("?");
            if (indexOfParam > 1)
            {
                path = path.Remove(indexOfParam, path.Length - indexOfParam);
            }

            this.filePath = path;

            // Lire le fichier s'il existe
            if (IsInsideFolder(appPath, path) && File.Exists(path))
            {
                // Like the e-book handler, an open failure leaves the stream null and yields a 404.
                try
                {
                    fileStream = new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                }
                catch (IOException)
                {
                    fileStream = null;
                }
                catch (UnauthorizedAccessException)
                {
                    fileStream = null;
                }
            }            
            // The request is accepted even when no file was opened, so the missing-file case
            // reaches GetResponseHeaders and becomes a 404.
            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        private static bool IsInsideFolder(string root, string path)
        {
            try
            {
                // GetFullPath collapses ".." segments, and one trailing separator is appended so a
                // root like "C:\app" does not match "C:\app2\x"; any exception from a malformed
                // path yields false.
                string fullRoot = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void GetResponseHeadersHandler(object sender, Chromium.Event.CfxGetResponseHeadersEventArgs e)
        {
            if (fileStream != null)
            {
                // The total length tells Chromium how many bytes to expect across the ReadResponse
                // calls.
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

        private void ReadResponseHandler(object sender, Chromium.Event.CfxReadResponseEventArgs e)
        {

            if (fileStream == null)
            {
                e.SetReturnValue(false);
                return;
            }

            // Remaining bytes, capped at Chromium's request: a 10000-byte file read with
            // BytesToRead 4096 yields chunks of 4096, 4096 and 1808.
            int bytes = (int)fileStream.Length - this.bytesDone;
            if (bytes > e.BytesToRead)
                bytes = e.BytesToRead;

            if (this.buffer == null || this.buffer.Length < bytes)
                this.buffer = new byte[bytes];

            fileStream.Read(this.buffer, 0, bytes);

            // Copies the chunk into Chromium's native output buffer.
            Marshal.Copy(this.buffer, 0, e.DataOut, bytes);
            e.BytesRead = bytes;
            this.bytesDone += bytes;

            e.SetReturnValue(true);
        }


        public override void ResourceLoadComplete()
        {
            if (fileStream != null)
                fileStream.Close();

            // Nulling the field makes any later header or read call take the no-stream path.
            fileStream = null;
        }


    }
}
