// ZipHelper: unpacks the update package over the program folder (missing from the first commit; written from its caller).
using System.IO;
using System.IO.Compression;

namespace Updater.Utils
{
    public class ZipHelper
    {
        /// <summary>
        /// 解压 zipPath 到 targetDir，已有文件被覆盖
        /// </summary>
        public void UnZip(string zipPath, string targetDir)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zipPath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string path = Path.Combine(targetDir, entry.FullName.Replace('\\', '/'));
                    if (entry.Name.Length == 0)
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, true);
                }
            }
        }
    }
}
