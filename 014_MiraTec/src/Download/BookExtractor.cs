/*
 * Shared base for putting books on disk, used both by remote downloads and by local .jdp imports.
 * It holds the book, its on-disk paths and a progress value, and it runs each zip extraction on a
 * BackgroundWorker. When a worker finishes, it hands control to an overridable completion handler,
 * which is how subclasses chain their steps. Every extracted entry is checked to stay inside its
 * target folder. A single `canceled` flag is read by every extraction loop and by the subclass
 * handlers. Only one worker is held at a time in `worker`.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using Ionic.Zip;

using MiraTec.Model.VO;

namespace MiraTec.Download
{
    public abstract class BookExtractor
    {
        public BookVO book;
        public DatabaseHelper databaseHelper;
        /// <summary>
        /// Whole-book progress from 0 to 100. Extraction steps write it from worker threads: JDP 50
        /// to 70, epub 70 to 90.
        /// </summary>
        public int progress;

        protected bool canceled;
        protected BackgroundWorker worker;

        protected string bookFolder;

        protected string jdpFile;
        protected string jdpFolder;

        protected string epubFile;
        protected string epubFolder;

        protected string thumbnailsFile;
        protected string thumbnailsFolder;
        protected string thumbnailsFolderURL;
        /// <summary>
        /// Starts true. delete sets it back to true, and EpubDownloader clears it when the book's
        /// folder already existed.
        /// </summary>
        public bool hasBeenDeleted = true;
        public BookExtractor(BookVO b, DatabaseHelper dbHelper)
        {
            this.book = b;
            this.databaseHelper = dbHelper;
            this.progress = 0;
            this.canceled   = false;
            UpdateBookFolder();
        }

        public void UpdateBookFolder()
        {
            // JDPImporter passes a null book, so the folder is set up later, once the package id
            // is known.
            if (book != null)
            {
                // The book folder is the parent of the epub folder: url_prefix "/epubs/7/epub"
                // gives the epubs root plus "/epubs/7".
                this.bookFolder = Directory.GetParent( PathHelper.GetEpubsRootFolder() + book.url_prefix).ToString();
                Directory.CreateDirectory(bookFolder);
            }
        }

        public virtual void Cancel()
        {
            // The extraction loops check this flag themselves between entries. CancelAsync only
            // sets the worker's pending flag.
            canceled = true;

            if (worker != null)
            {
                worker.CancelAsync();
            }
        }

        /// <summary>
        /// Marks the book deleted in the database, then removes the epub folder, the sibling
        /// thumbnails folder and the sibling search index. Failures are logged rather than thrown,
        /// and a failing step skips the steps after it.
        /// </summary>
        public void delete()
        {
            try
            {
                this.hasBeenDeleted = true;
                this.databaseHelper.books.setBookDeleted(book);

                string epubDirectory = PathHelper.GetEpubsRootFolder() + book.url_prefix;
                if (Directory.Exists(epubDirectory))
                {
                    Directory.Delete(epubDirectory, true);
                }

                String thumbnailsPath = Path.Combine(Directory.GetParent(epubDirectory).FullName, "thumbnails");
                if (Directory.Exists(thumbnailsPath))
                {
                    Directory.Delete(thumbnailsPath, true);
                }

                string searchIndex = Path.Combine(Directory.GetParent(epubDirectory).FullName, "search-1.db");
                if (File.Exists(searchIndex))
                {
                    File.Delete(searchIndex);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error removing epub folder : " + e.Message);
            }
        }

        protected abstract void ProgressUpdated();

        private static void ExtractEntry(ZipEntry entry, string folder)
        {
            // The trailing separator keeps a sibling with a longer name from passing. For example,
            // folder "C:\x\ab" must not accept "C:\x\abc\f".
            string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string targetPath = Path.GetFullPath(Path.Combine(folder, entry.FileName));
            if (!targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                // Thrown on the worker thread, this reaches the completion handler as e.Error.
                throw new IOException("Archive entry outside of destination folder : " + entry.FileName);
            }
            entry.Extract(folder, ExtractExistingFileAction.OverwriteSilently);
        }

        protected void ExtractJDP()
        {
            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.RunWorkerCompleted += ExtractJDPCompleted;

            worker.DoWork += delegate (object o, DoWorkEventArgs ev)
            {
                using (ZipFile jdp = ZipFile.Read(jdpFile))
                {
                    int fileCount = 0;
                    foreach (ZipEntry file in jdp)
                    {
                        if (canceled)
                        {
                            // Marks the result as cancelled. The completion handler still runs and
                            // checks `canceled` itself.
                            ev.Cancel = true;
                            return;
                        }
                        ExtractEntry(file, jdpFolder);
                        fileCount++;

                        // Integer division maps the entries onto 50 to 70: 5 of 20 entries gives
                        // 50 + 100/20 = 55.
                        int newProgress = 50 + (20 * fileCount / jdp.Count);
                        if (progress != newProgress)
                        {
                            progress = newProgress;
                            if (!canceled)
                            {
                                ProgressUpdated();
                            }
                        }
                    }
                }
                return;
            };

            worker.RunWorkerAsync();
        }
        /// <summary>
        /// No-op by default, since only JDPImporter extracts a JDP.
        /// </summary>
        protected virtual void ExtractJDPCompleted(object sender, RunWorkerCompletedEventArgs e) { }

        protected abstract void ExtractEpubCompleted(object sender, RunWorkerCompletedEventArgs e);
        protected void ExtractEpub()
        {
            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            this.worker.RunWorkerCompleted += this.ExtractEpubCompleted;

            this.worker.DoWork += delegate (object o, DoWorkEventArgs ev)
            {
                using (ZipFile epub = ZipFile.Read(epubFile))
                {
                    int fileCount = 0;
                    foreach (ZipEntry file in epub)
                    {
                        if (this.canceled)
                        {
                            ev.Cancel = true;
                            return;
                        }
                        ExtractEntry(file, epubFolder);
                        fileCount++;

                        // Epub extraction covers 70 to 90: 3 of 10 entries gives 70 + 60/10 = 76.
                        int newProgress = 70 + (20 * fileCount / epub.Count);
                        if (this.progress != newProgress)
                        {
                            this.progress = newProgress;
                            if (!this.canceled)
                            {
                                this.ProgressUpdated();
                            }
                        }
                    }
                }
                return;
            };

            worker.RunWorkerAsync();
        }

        protected abstract void ExtractThumbnailsCompleted(object sender, RunWorkerCompletedEventArgs e);
        protected void ExtractThumbnails()
        {
            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            this.worker.RunWorkerCompleted += this.ExtractThumbnailsCompleted;

            this.worker.DoWork += delegate (object o, DoWorkEventArgs ev)
            {
                // Keys count from 1 in archive order. Two entries a.jpg and b.jpg under
                // "/epubs/7/thumbnails" give
                // {"thumbnails":{"1":"/epubs/7/thumbnails/a.jpg","2":"/epubs/7/thumbnails/b.jpg"}}.
                string json = "{\"thumbnails\":{";
                int fileCount = 1;
                using (ZipFile thumbnails = ZipFile.Read(thumbnailsFile))
                {
                    foreach (ZipEntry file in thumbnails)
                    {
                        if (this.canceled)
                        {
                            ev.Cancel = true;
                            return;
                        }
                        if (fileCount > 1)
                        {
                            json += ",";
                        }
                        json += "\"" + fileCount + "\":\"" + thumbnailsFolderURL + "/" + file.FileName + "\"";

                        ExtractEntry(file, thumbnailsFolder);
                        fileCount++;
                    }
                }
                json += "}}";

                // readThumbnailsJSON later reads this file back from the same folder.
                File.WriteAllText(Path.Combine(thumbnailsFolder, "thumbnails.json"), json);
                return;
            };

            this.worker.RunWorkerAsync();
        }
    }
}
