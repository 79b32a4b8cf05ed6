using System;
using System.Collections.Generic;
using System.Text;
using Chromium;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace MiraTec.ResourceHandler
{
    class EpubResourceHandler : GARDEVELResourceHandler
    {
        private int bytesDone;
        private byte[] buffer;
        private FileStream fileStream;
        private Stream stream;

        public EpubResourceHandler()
        {
            this.GetResponseHeaders += new Chromium.Event.CfxGetResponseHeadersEventHandler(GetResponseHeadersHandler);
            this.ProcessRequest += new Chromium.Event.CfxProcessRequestEventHandler(ProcessRequestHandler);
            this.ReadResponse += new Chromium.Event.CfxReadResponseEventHandler(ReadResponseHandler);
        }

        /// <summary>
        /// The finalizer closes the streams when Chromium never reported the load as complete.
        /// </summary>
        ~EpubResourceHandler()
        {
            this.ResourceLoadComplete();
        }

        private void ProcessRequestHandler(object sender, Chromium.Event.CfxProcessRequestEventArgs e)
        {
            bytesDone = 0;

            string url = e.Request.Url.Remove(0, "http://localhost".Length); // Remove host

            // Chemin du fichier
            string rootFolder = PathHelper.GetEpubsRootFolder();
            string path = rootFolder + url;

            // Enlever tout ce qui suit le dernier # dans l'url, appelé ancre
            int endIndex = path.LastIndexOf("#");
            // Test is > 1, so a # at index 0 or 1 is kept; the root folder prefix makes that rare.
            if (endIndex > 1)
            {
                // Enlever le # aussi
                path = path.Remove(endIndex, path.Length - endIndex);
            }

            // Enlever les paramètres de l'url s'il y en a
            int indexOfParam = path.IndexOf("?");
            // The first "?" is used, so a "?" inside the query string is removed along with the
            // rest of it.
            if (indexOfParam > 1)
            {
                path = path.Remove(indexOfParam, path.Length - indexOfParam);
            }

            // Decode the percent-encoded URL part into a file path
            if (path.Length >= rootFolder.Length)
            {
                path = rootFolder + Uri.UnescapeDataString(path.Substring(rootFolder.Length));
            }

            // Lire le fichier s'il existe
            if (IsInsideFolder(rootFolder, path) && File.Exists(path))
            {
                try
                {
                    fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                    // Encrypted files are decrypted fully into memory, so Length and reads work on
                    // the plain bytes.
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
                    // On failure stream stays null and the request is answered with 404.
                    Trace.WriteLine("Error opening file : " + path + " -- " + ex.Message);
                }
            }

            // Continue is called even when no file is found; the headers step then reports 404.
            e.Callback.Continue();
            e.SetReturnValue(true);
        }

        private static bool IsInsideFolder(string root, string path)
        {
            try
            {
                // A separator is added to the root so that a sibling folder such as "root2" does
                // not pass a prefix test against "root".
                string fullRoot = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                // Case is ignored, as Windows paths are not case-sensitive.
                return fullPath.StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // A path that cannot be resolved is treated as outside.
                return false;
            }
        }

        private void GetResponseHeadersHandler(object sender, Chromium.Event.CfxGetResponseHeadersEventArgs e)
        {
            if (stream != null)
            {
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

        private void ReadResponseHandler(object sender, Chromium.Event.CfxReadResponseEventArgs e)
        {
            if (stream == null)
            {
                e.SetReturnValue(false);
                return;
            }

            // Remaining bytes, capped at the size Chromium asks for; files over int.MaxValue bytes
            // are not handled.
            int bytes = (int)stream.Length - this.bytesDone;
            if (bytes > e.BytesToRead)
                bytes = e.BytesToRead;

            // The buffer grows only; a larger earlier buffer is reused.
            if (this.buffer == null || this.buffer.Length < bytes)
                this.buffer = new byte[bytes];

            stream.Read(this.buffer, 0, bytes);

            Marshal.Copy(this.buffer, 0, e.DataOut, bytes);
            e.BytesRead = bytes;
            this.bytesDone += bytes;

            e.SetReturnValue(true);
        }

        public override void ResourceLoadComplete()
        {
            // When the file is not encrypted stream and fileStream are the same object, so it is
            // closed once.
            if (stream != null && stream != fileStream)
                stream.Close();
            if (fileStream != null)
                fileStream.Close();
            stream = null;
            fileStream = null;
        }
    }

    public class GARDEVELResourceHandler : CfxResourceHandler
    {
        public virtual void ResourceLoadComplete() { }


        /*
         *  @brief Deals with the post data and returns it as string
         * */
        protected string ReadPostData(CfxRequest request)
        {
            // Only a single post data element is read; any other count gives null.
            if (request.PostData != null && request.PostData.ElementCount == 1)
            {
                // We need to parse it here before the main handler has time to pass.
                Chromium.CfxPostDataElement pde = request.PostData.Elements[0];
                byte[] _buffer = new byte[pde.BytesCount];

                // The bytes are copied through unmanaged memory because the element only writes to
                // a pointer.
                IntPtr ptr = Marshal.AllocHGlobal(pde.BytesCount);
                pde.GetBytes(pde.BytesCount, ptr);

                Marshal.Copy(ptr, _buffer, 0, pde.BytesCount);
                Marshal.FreeHGlobal(ptr);
                return Encoding.UTF8.GetString(_buffer);
            }

            return null;
        }


        /*
         * @brief Deals with post data of multipart request and returns a List<string> with each part of the data
         * */
        protected List<string> ReadMultiPartPostData(CfxRequest request)
        {
            // We loop only because we don't know the index in the HeaderMap.
            foreach (string[] arr in request.GetHeaderMap())
                if (arr[0] == "Content-Type" && arr[1].StartsWith("multipart/form-data"))
                {
                    // A multipart request whose body is split into several elements gives null.
                    if(request.PostData.ElementCount == 1)
                    {
                        // We need to parse it here before the main handler has time to pass.
                        Chromium.CfxPostDataElement pde = request.PostData.Elements[0];
                        byte[] _buffer = new byte[pde.BytesCount];

                        IntPtr ptr = Marshal.AllocHGlobal(pde.BytesCount);
                        pde.GetBytes(pde.BytesCount, ptr);

                        Marshal.Copy(ptr, _buffer, 0, pde.BytesCount);
                        Marshal.FreeHGlobal(ptr);

                        // The whole body is decoded as UTF-8 before parsing, so binary parts do
                        // not come through unchanged.
                        PubDistrib.MultipartParser multipart_parse = new PubDistrib.MultipartParser(UTF8Encoding.UTF8.GetString(_buffer));
                        return multipart_parse.ContentStrings;
                    }
                    else
                    {
                        return null;
                    }

                }
            // We didn't find what was the header corresponding to a multipart one. This is a problem.
            return null;
        }
    }
}
