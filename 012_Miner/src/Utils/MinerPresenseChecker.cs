/*
 * Reports which miner executables are missing from a folder named after the product under the
 * roaming application data directory. Watch checks once, then keeps a FileSystemWatcher over every
 * .exe in that folder and its subfolders; any create, change, delete or rename reruns the full
 * check. Each check raises MinerPresenseChanged with the missing file names, or with null when all
 * are present. Handlers therefore hear about every check, not only about changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Linq;

namespace Miner.Utils
{
    public class MinerPresenseChecker
{
    private static string BASE_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), System.Windows.Forms.Application.ProductName);


        public event EventHandler<List<string>> MinerPresenseChanged;

        /// <summary>Watches the miner files.</summary>
        public void Watch()
        {
            CheckMissingFiles();

            // The FileSystemWatcher constructor throws if BASE_PATH does not exist, so the folder
            // must exist before Watch is called.
            var watcher = new FileSystemWatcher(BASE_PATH, "*.exe");
            watcher.IncludeSubdirectories = true;
            watcher.NotifyFilter = NotifyFilters.FileName
                                   | NotifyFilters.DirectoryName
                                   | NotifyFilters.LastWrite
                                   | NotifyFilters.LastAccess;

            watcher.Changed += Watcher_Changed;
            watcher.Created += Watcher_Changed;
            watcher.Deleted += Watcher_Changed;
            watcher.Renamed += Watcher_Renamed;
            watcher.EnableRaisingEvents = true;
        }

        void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            CheckMissingFiles();
        }

        void Watcher_Renamed(object sender, RenamedEventArgs e)
        {
            CheckMissingFiles();
        }

        void CheckMissingFiles()
        {
            List<string> missing = new List<string>();

            // Only these indices are expected. Each one must exist at
            // BASE_PATH\selberaN\selberaN.exe; for example, index 3 checks
            // selbera3\selbera3.exe.
            var ids = new List<int> { 0, 1, 3, 5, 6, 7, 8 };
            foreach (var i in ids)
            {
                var fileName = string.Format("selbera{0}.exe", i);
                var miner = Path.Combine(BASE_PATH, String.Format("selbera{0}", i), fileName);
                if (!File.Exists(miner))
                {
                    missing.Add(fileName);
                }
            }

            if (missing.Count > 0)
            {
                this.MinerPresenseChanged?.Invoke(this, missing);
            }
            else
            {
                this.MinerPresenseChanged?.Invoke(this, null);
            }
        }
    }
}
