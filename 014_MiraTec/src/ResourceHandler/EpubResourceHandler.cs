using System;
using System.Collections.Generic;
using Chromium.Event;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Chromium;
using System.IO;

namespace MiraTec.ResourceHandler
{
    /// <summary>
    /// Serves whole files under the epubs root with status 200. Crypted files are first decrypted
    /// fully into memory, so their length is known for the headers.
    /// </summary>
    class EpubResourceHandler : JDPResourceHandler
    {
        private int bytesDone;
        private byte[] buffer;
        private FileStream fileStream;
        private Stream stream;

        public EpubResourceHandler()
        {
            GetResponseHeaders += new CfxGetResponseHeadersEventHandler(GetResponseHeadersHandler);
            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
            ReadResponse += new CfxReadResponseEventHandler(ReadResponseHandler);
        }

        ~EpubResourceHandler()
        {
            ResourceLoadComplete();
        }

        private void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e)
        {
            bytesDone = 0;
            string mediaSRC = e.Request.Url.Remove(0, "http://localhost".Length);
            string rootFolder = PathHelper.GetEpubsRootFolder();
            string path = rootFolder + mediaSRC;
            // Remove XHTMLFragment if its existed
            int pos = path.LastIndexOf("#");
            if (pos > 1)
            {
                path = path.Remove(pos, path.Length - pos);
            }
            // Remove a query string, from its first "?"
            int pos2 = path.IndexOf("?");
            if (pos2 > 1)
            {
                path = path.Remove(pos2, path.Length - pos2);
            }
            // Decode the percent-encoded URL part into a file path
            if (path.Length >= rootFolder.Length)
            {
                path = rootFolder + Uri.UnescapeDataString(path.Substring(rootFolder.Length));
            }
            if (IsInsideRoot(rootFolder, path) && File.Exists(path))
            {
                // Open or decrypt failures are only traced. stream stays null and the response
                // becomes 404. A fileStream that was already opened is closed by
                // ResourceLoadComplete.
                try
                {
                    fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                    if (OPF.Instance.isCrypted(path))
                    {
                        stream = new MemoryStream(Crypto.GetCryptoFileStream(fileStream, OPF.Instance.fileKey));
                    }
                    else
                    {
                        stream = fileStream;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Error opening file : " + path + " -- " + ex.Message);
                }
            }
            e.Callback.Continue();
            e.SetReturnValue(true);
        }

        /// <summary>
        /// Same containment rule as RangeResourceHandler.IsInsideRoot.
        /// </summary>
        private static bool IsInsideRoot(string root, string path)
        {
            try
            {
                string rootFull = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
                if (!rootFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    rootFull += Path.DirectorySeparatorChar;
                }
                string full = Path.GetFullPath(path);
                return full.StartsWith(rootFull, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void GetResponseHeadersHandler(Object sender, CfxGetResponseHeadersEventArgs e)
        {
            if (stream != null)
            {
                // For crypted files this is the decrypted length, not the file size.
                e.ResponseLength = stream.Length;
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

        private void ReadResponseHandler(Object sender, CfxReadResponseEventArgs e)
        {

            if (stream == null)
            {
                e.SetReturnValue(false);
                return;
            }
            int toIO = (int)stream.Length - bytesDone;
            if (toIO > e.BytesToRead)
            {
                toIO = e.BytesToRead;
            }
            if (buffer == null || buffer.Length < toIO)
            {
                buffer = new byte[toIO];
            }
            stream.Read(buffer, 0, toIO);
            Marshal.Copy(buffer, 0, e.DataOut, toIO);
            e.BytesRead = toIO;
            bytesDone += toIO;
            e.SetReturnValue(true);
        }

        public override void ResourceLoadComplete()
        {
            // When the file is not crypted, both fields refer to the same FileStream.
            if (stream != null && stream != fileStream)
            {
                stream.Close();
            }
            if (fileStream != null)
            {
                fileStream.Close();
            }
            stream = null;
            fileStream = null;
        }


    }
}
