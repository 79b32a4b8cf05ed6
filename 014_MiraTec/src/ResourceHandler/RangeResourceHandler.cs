using System;
using System.Collections.Generic;
using System.Text;
using Chromium.Event;
using System.Runtime.InteropServices;
using Chromium;
using System.IO;

namespace MiraTec.ResourceHandler
{
    public class RangeResourceHandler : JDPResourceHandler
    {
        private const int BUFFER_SIZE = 4194304;

        /// <summary>
        /// -1 means the Range header gave no end; GetResponseHeadersHandler then replaces it with
        /// the offset of the last byte of the file.
        /// </summary>
        private long end = -1;
        private int bytesDone;
        private byte[] buffer;
        private long start;
        private int length;
        private FileStream fileStream;
        protected string dataRootPath;
        protected bool isObfuscated;
        private string key;
        private byte[] keyByte;

        public RangeResourceHandler()
        {
            GetResponseHeaders += new CfxGetResponseHeadersEventHandler(GetResponseHeadersHandler);
            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
            ReadResponse += new CfxReadResponseEventHandler(ReadResponseHandler);
        }

        /// <summary>
        /// Closes the stream on collection if ResourceLoadComplete was not called earlier.
        /// </summary>
        ~RangeResourceHandler()
        {
            ResourceLoadComplete();
        }

        private void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e) {
            bytesDone = 0;
            // The hex round trip below leaves keyByte equal to the UTF-8 bytes of key.
            key = Crypto.computeKeyForFile(OPF.Instance.fileKey);
            byte[] keyBase = Encoding.UTF8.GetBytes(key);
            //To convert byte array to string, used BitConvertor , using Replace("-","") to remove "-" 
            string convertString = BitConverter.ToString(keyBase).Replace("-", "").ToLower();
            keyByte = toByte(convertString);
            foreach (string[] header in e.Request.GetHeaderMap())
            {
                if (header[0] == "Range")
                {
                    // Expects "bytes=start-end". An empty side leaves that field at its current
                    // value.
                    string[] split = header[1].Split(Convert.ToChar("="));
                    string[] split2 = split[1].Split(Convert.ToChar("-"));
                    if (split2[0] != "")
                    {
                        start = Convert.ToInt64(split2[0]);
                    }
                    if (split2[1] != "")
                    {
                        end = Convert.ToInt64(split2[1]);
                    }
                }
            }

            // The URL path after the host is unescaped and appended to the root folder.
            string mediaSRC = e.Request.Url.Remove(0, "http://localhost".Length);
            mediaSRC = Uri.UnescapeDataString(mediaSRC);

            string path = dataRootPath + mediaSRC;
            // Remove XHTMLFragment if its existed
            int pos = path.LastIndexOf("#");
            if (pos > 1)
            {
                path = path.Remove(pos, path.Length - pos);
            }
            // A missing or out-of-root file still continues the request, so the header handler
            // answers 404 because fileStream is null.
            if (!IsInsideRoot(dataRootPath, path) || !File.Exists(path))
            {
                e.Callback.Continue();
                e.SetReturnValue(true);
                return;
            }
            // A file that cannot be opened (locked, access denied) leaves the stream null: 404.
            try
            {
                fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            e.Callback.Continue();
            e.SetReturnValue(true);
        }


        private void GetResponseHeadersHandler(Object sender, CfxGetResponseHeadersEventArgs e)
        {
            if (fileStream != null)
            {
                if (end == -1)
                {
                    end = fileStream.Length - 1;
                }
                // For "bytes=100-" on a 1000-byte file, length is 900 and Content-Range is "bytes
                // 100-999/1000".
                length = (int)(end - start + 1);
                e.ResponseLength = length;
                e.Response.Status = 206;
                e.Response.StatusText = "Partial Content";
                List<string[]> list = new List<string[]>();
                list.Add(new[] { "Accept-Ranges", "bytes" });
                list.Add(new[] { "Content-Range", "bytes " + start + "-" + (start + length - 1) + "/" + fileStream.Length });
                list.Add(new[] { "Content-Length", length.ToString() });
                list.Add(new[] { "Content-Type", "text/plain" });
                // Seeking here makes the first read start at the range start.
                fileStream.Seek(start, SeekOrigin.Begin);
                e.Response.SetHeaderMap(list);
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
            if (fileStream == null)
            {
                e.SetReturnValue(false);
                return;
            }
            // Each read is limited both by what remains of the range and by the browser's buffer
            // size.
            int toIO = length - bytesDone;
            if (toIO <= 0)
            {
                e.BytesRead = 0;
                e.SetReturnValue(false);
                return;
            }
            if (toIO > e.BytesToRead)
            {
                toIO = e.BytesToRead;
            }
            // The buffer only grows and is reused across reads.
            if (buffer == null || buffer.Length < toIO)
            {
                buffer = new byte[toIO];
            }
            // The key index uses the absolute file offset, so a range read decodes the same bytes
            // as a full read.
            long pos = fileStream.Position;
            fileStream.Read(buffer, 0, toIO);
            if (isObfuscated)
            {
                for (int i = 0; i < toIO; i++)
                {
                    byte c = keyByte[(pos + i) % key.Length];
                    byte b = buffer[i];
                    // Both branches subtract modulo 256, e.g. b=10, c=20 gives 246.
                    if (b >= c)
                    {
                        b -= c;
                    }
                    else
                    {
                        b -= (byte)(c - 256);
                    }
                    buffer[i] = b;
                }
            }
            Marshal.Copy(buffer, 0, e.DataOut, toIO);
            e.BytesRead = toIO;
            bytesDone += toIO;
            e.SetReturnValue(true);
        }
        /// <summary>
        /// Both paths are resolved to full form, so ".." segments are judged by where they end up.
        /// The trailing separator stops a sibling such as "rootX" from matching "root". An empty
        /// root means the current directory. A path that throws while resolving counts as outside.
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

        //To convert hex string to byte array 
        private byte[] toByte(string hexString)
        {
            // With an odd length the last character is ignored.
            int NumberChars = hexString.Length / 2;
            byte[] bytes = new byte[NumberChars];
            for (int i = 0; i < NumberChars; ++i)
                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return bytes;
        }

        /// <summary>
        /// fileStream is nulled, so a second call does nothing.
        /// </summary>
        public override void ResourceLoadComplete()
        {
            if (fileStream != null)
            {
                fileStream.Close();
            }
            fileStream = null;
        }
    }
}
