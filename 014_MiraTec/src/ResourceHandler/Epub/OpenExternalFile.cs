using System;
using System.IO;

namespace MiraTec.ResourceHandler.Epub
{
    /// <summary>
    /// Copies a book file, decrypted if needed, to the temp folder and opens the copy with the
    /// system viewer.
    /// </summary>
    public class OpenExternalFile
    {
        private string path;
        private FileStream fileStream;
        private Stream stream;

        public OpenExternalFile(string url)
        {
            path = PathHelper.GetEpubsRootFolder() + url;
        }

        public void Open()
        {
            System.Diagnostics.Trace.WriteLine("Open external file : " + path);
            if (!IsInsideRoot(PathHelper.GetEpubsRootFolder(), path) || !File.Exists(path))
            {
                System.Diagnostics.Trace.WriteLine("Error - external file not found : " + path);
                return;
            }
            fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            stream = null;
            string dest;
            try
            {
                if (OPF.Instance.isCrypted(path))
                {
                    stream = new MemoryStream(Crypto.GetCryptoFileStream(fileStream, OPF.Instance.fileKey));
                }
                else
                {
                    stream = fileStream;
                }
                // Existing temp files are never overwritten. If "doc.pdf" exists the copy becomes
                // "doc_1.pdf", then "doc_2.pdf".
                dest = Path.Combine(Path.GetTempPath(), Path.GetFileName(path));
                int i = 1;
                while (File.Exists(dest))
                {
                    dest = Path.Combine(Path.GetTempPath(),
                        Path.GetFileNameWithoutExtension(path) + "_" + i + Path.GetExtension(path));
                    i++;
                }
                System.Diagnostics.Trace.WriteLine("Uncryptring file in : " + dest);
                using (var r = new BinaryWriter(File.Open(dest, FileMode.Create)))
                {
                    var buffer = new byte[128 * 1024];
                    int bytesRead;
                    while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        r.Write(buffer, 0, bytesRead);
                    }
                }
            }
            finally
            {
                // fileStream is closed separately only when stream wraps decrypted data, or when
                // no stream was made.
                if (fileStream != stream)
                {
                    fileStream.Close();
                }
                if (stream != null)
                {
                    stream.Close();
                }
            }
            // In .NET Framework, Process.Start with a file path uses the shell, which opens the
            // file with its associated application.
            System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo(dest);
            System.Diagnostics.Process.Start(sInfo);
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
    }
}
