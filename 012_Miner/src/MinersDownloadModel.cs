/*
 * Downloads the miner archive and writes only new or changed files into the per-user application
 * data folder. Status and a 0–100 progress value are reported through bindable properties.
 * DownloadMiners sets DownloadingMiners, runs one StartDownloading attempt, and then waits on a
 * completion source that only a successful attempt completes. After an error it keeps waiting
 * until StartDownloading is called again and succeeds. Download progress fills 0–50 and extraction
 * fills 50–100. Each entry is compared by SHA-256 with the file on disk and is extracted only when
 * the file is missing or differs.
 */
using NLog;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Miner
{
    public class MinersDownloadModel : BindableBase
    {
        bool downloadingMiners;
        MinersDownloadStatus minersDownloadStatus;
        int minersDownloadProgress;
        Exception minersDownloadException;
        
        public bool DownloadingMiners
        {
            get { return downloadingMiners; }
            set { SetProperty(ref downloadingMiners, value); }
        }

        public MinersDownloadStatus MinersDownloadStatus
        {
            get { return minersDownloadStatus; }
            set { SetProperty(ref minersDownloadStatus, value); }
        }

        public int MinersDownloadProgress
        {
            get { return minersDownloadProgress; }
            set { SetProperty(ref minersDownloadProgress, value); }
        }

        public Exception MinersDownloadException
        {
            get { return minersDownloadException; }
            set { SetProperty(ref minersDownloadException, value); }
        }

        /// <summary>
        /// Created fresh by each DownloadMiners call. StartDownloading completes it on success and
        /// leaves it pending on failure.
        /// </summary>
        TaskCompletionSource<object> downloadMinersCompletionSource;
        public async Task DownloadMiners()
        {
            downloadMinersCompletionSource = new TaskCompletionSource<object>();

            DownloadingMiners = true;
            await StartDownloading();
            // Awaits the completion source, not the attempt, so DownloadingMiners stays true
            // across failed attempts.
            await downloadMinersCompletionSource.Task;
            DownloadingMiners = false;
        }

        public async Task StartDownloading()
        {
            MinersDownloadStatus = MinersDownloadStatus.DownloadingAdditionalFiles;
            MinersDownloadProgress = 0;
            MinersDownloadException = null;

            // Running miners are stopped first, so their executables are not in use when their
            // files are overwritten.
            await Program.ShutdownMiners();

            using (var client = new WebClient())
            {
                var uri = new Uri(MINERS_URL);
                try
                {
                    client.DownloadProgressChanged += Client_DownloadProgressChanged;
                    var content = await client.DownloadDataTaskAsync(uri);
                    MinersDownloadStatus = MinersDownloadStatus.InstallingAdditionalFiles;
                    // Maps extraction percent onto the upper half; for example, 40 becomes 50 + 20
                    // = 70.
                    ExtractMinersFromBytes(content, x => MinersDownloadProgress = 50 + x / 2);
                    // The recorded version is the last URL segment, the archive file name. It is
                    // written only after extraction finished without an exception.
                    Settings.InstalledMinersVersion = MINERS_URL.Split('/').Last();
                    MinersDownloadStatus = MinersDownloadStatus.Ready;
                    // Ready stays set for half a second before the waiting DownloadMiners resumes.
                    await Task.Delay(500);

                    downloadMinersCompletionSource.TrySetResult(null);
                }
                catch (Exception e)
                {
                    // Download, extraction and path-check errors all land here. The status becomes
                    // Error and the completion source is left untouched.
                    MinersDownloadException = e;
                    MinersDownloadStatus = MinersDownloadStatus.Error;
                    logger.Warn(e);
                }
            }
        }

        public void ExtractMinersFromBytes(byte[] content, Action<int> progress)
        {
            using (var ms = new MemoryStream(content))
            using (var archive = new ZipArchive(ms))
            {
                // The percentage uses integer division; after 3 of 7 entries it reports 42. An
                // empty archive never enters the loop, so it never divides by zero.
                int count = archive.Entries.Count;
                int current = 0;
                foreach (var entry in archive.Entries)
                {
                    if (entry.Name.Length > 0 && FileNeedsToBeUpdated(entry))
                    {
                        string filepath = GetEntryPath(entry);
                        string folder = Path.GetDirectoryName(filepath);
                        Directory.CreateDirectory(folder);
                        // Overwrite is true because changed files already exist on disk.
                        entry.ExtractToFile(filepath, true);
                    }

                    current++;
                    progress(100 * current / count);
                }
            }
        }

        string GetEntryPath(ZipArchiveEntry entry)
        {
            string basePath = Path.GetFullPath(BASE_PATH);
            // A trailing separator is added so the prefix test cannot match a sibling folder that
            // shares the name. Without it, "…\App" would also accept "…\AppOther\x".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            // GetFullPath resolves ".." segments, so an entry such as "..\x" ends up outside the
            // base path and throws. That aborts the whole extraction.
            string path = Path.GetFullPath(Path.Combine(BASE_PATH, entry.FullName));
            if (!path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("Archive entry is outside of the target directory: " + entry.FullName);
            }

            return path;
        }

        bool FileNeedsToBeUpdated(ZipArchiveEntry entry)
        {
            // Resolving the path here means the outside-the-folder check runs before any hashing
            // or writing for the entry.
            string path = GetEntryPath(entry);

            if (!File.Exists(path))
            {
                return true;
            }

            // Hashing the entry decompresses it in full, so every file already on disk costs a
            // complete read of both copies.
            string zipChecksum = GetZipEntryChecksum(entry);
            string fileChecksum = GetFileChecksum(path);

            return zipChecksum != fileChecksum;
        }
        string GetZipEntryChecksum(ZipArchiveEntry zipEntry)
        {
            using (Stream mem = zipEntry.Open())
            {
                return GetChecksum(mem);
            }
        }

        string GetFileChecksum(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                return GetChecksum(stream);
            }
        }

        string GetChecksum(Stream stream)
        {
            var algorithm = new SHA256Managed();
            var chk = algorithm.ComputeHash(stream);
            // Both sides produce uppercase hex with the dashes removed, so a plain string
            // comparison is enough.
            return BitConverter.ToString(chk).Replace("-", String.Empty);
        }

        void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Maps download percent onto the lower half; 80% becomes 40.
            MinersDownloadProgress = e.ProgressPercentage / 2;
        }

        static Logger logger = LogManager.GetCurrentClassLogger();
        SettingsStorage Settings = SettingsStorage.Instance;
        /// <summary>
        /// Resolves to ApplicationData\ProductName, the same folder that
        /// SquirrelUpdateUtil.MinersPath names and that uninstall deletes.
        /// </summary>
        static string BASE_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName);
        static string MINERS_URL = "https://www.selbera.example/installer/miners/selbera2130-reintroduced-rvn.zip";
    }
}
