/*
 * Unpacks a book's zip packages (jdp, epub, thumbnails) on BackgroundWorkers and removes a book's
 * files from disk. Subclasses set the path fields, call one Extract method, and start the next
 * step from that step's completion handler; each Extract call replaces this.worker with a new
 * worker. Progress moves in bands, jdp 50–70 and epub 70–90, while thumbnails report none. Cancel
 * sets a flag that each loop checks before every entry, and an exception thrown inside DoWork
 * reaches the completion handler as e.Error.
 */
using Ionic.Zip;
using MiraTec.Model.VO;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace MiraTec.Download
{
    public abstract class BookExtractor
    {
        

        public BookVO book;
        public DatabaseHelper databaseHelper;
        /// <summary>
        /// Overall percentage shared with subclasses; JDPDownloader fills 0–50 from the download
        /// and extraction fills 50–90.
        /// </summary>
        public int progress;
        public bool fromProxy;
        protected bool canceled;
        protected BackgroundWorker worker;

        /// <summary>
        /// bookFolder is the parent of the epub folder, e.g. root/epubs/42 for url_prefix
        /// /epubs/42/epub; the other paths are set by subclasses before each Extract call.
        /// </summary>
        protected String bookFolder;
        protected String jdpFile;
        protected String jdpFolder;
        protected String epubFile;
        protected String epubFolder;
        protected String thumbnailsFile;
        protected String thumbnailsFolder;
        /// <summary>
        /// A URL-style prefix written into thumbnails.json, not a disk path.
        /// </summary>
        protected String thumbnailsFolderURL;

        protected abstract void ProgressUpdated();
        protected abstract void ExtractEpubCompleted(object sender, RunWorkerCompletedEventArgs e);
        protected abstract void ExtractThumbnailsCompleted(object sender, RunWorkerCompletedEventArgs e);

        public bool hasBeenDeleted = true;
        /// <summary>
        /// book may be null (JDPImporter), in which case bookFolder stays unset until
        /// UpdateBookFolder is called again.
        /// </summary>
        public BookExtractor(BookVO b, DatabaseHelper dbHelper)
        {
            this.book = b;
            this.databaseHelper = dbHelper;
            this.progress = 0;

            this.canceled = false;
            UpdateBookFolder();   
        }

        /// <summary>
        /// Derives bookFolder from url_prefix as shown above and creates it; does nothing while
        /// book is null.
        /// </summary>
        public void UpdateBookFolder()
        {
            if (book != null)
            {
                this.bookFolder = Directory.GetParent(PathHelper.GetEpubsRootFolder() + this.book.url_prefix).ToString();
                Directory.CreateDirectory(this.bookFolder);
            }
        }

        /// <summary>
        /// Cancellation is cooperative: the extract loops check this flag before each entry and
        /// stop the worker as cancelled.
        /// </summary>
        public virtual void Cancel()
        {
            this.canceled = true;
            if (this.worker != null)
            {
                this.worker.CancelAsync();
            }
        }

        /// <summary>
        /// The trailing separator makes the prefix test match whole folder names only: root C:\a\b
        /// does not accept C:\a\bc\x. Case is ignored.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Throws for an entry whose name resolves outside folder, such as one starting with ../;
        /// inside DoWork that ends the worker with e.Error. Existing files are overwritten.
        /// </summary>
        private static void ExtractEntry(ZipEntry entry, string folder)
        {
            if (!IsInsideFolder(folder, Path.Combine(Path.GetFullPath(folder), entry.FileName)))
            {
                throw new IOException("Zip entry points outside of the extraction folder : " + entry.FileName);
            }
            entry.Extract(folder, ExtractExistingFileAction.OverwriteSilently);
        }



        /// <summary>
        /// Marks the book deleted in the database first, then removes the epub folder and, in its
        /// parent, the thumbnails folder, search-1.db and book.jdp. Missing items are skipped; any
        /// exception is only traced, so a failure part way leaves the later items in place.
        /// </summary>
        public void delete()
        {
            try
            {
                hasBeenDeleted = true;
                this.databaseHelper.books.setBookDeleted(book);

                // removing book folder
                String folder = PathHelper.GetEpubsRootFolder() + this.book.url_prefix;
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }


                // removing thumbnails folder
                String thumbsFolder = Path.Combine(Directory.GetParent(folder).FullName, "thumbnails");
                if (Directory.Exists(thumbsFolder))
                {
                    Directory.Delete(thumbsFolder, true);
                }

                // removing book_folder/search-1.db" file
                String search1File = Path.Combine(Directory.GetParent(folder).FullName, "search-1.db");
                if (File.Exists(search1File))
                {
                    File.Delete(search1File);
                }

                // removing book.jdp file
                String bookJdpFile = Path.Combine(Directory.GetParent(folder).FullName, "book.jdp");
                if (File.Exists(bookJdpFile))
                {
                    File.Delete(bookJdpFile);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error removing epub folder : " + ex.Message);
            }
        }


        // -----------------------------------
        //  jdp file
        // -----------------------------------


        protected void ExtractJDP()
        {
            // Unzips jdpFile into jdpFolder, mapping entry n of count to 50 + 20n/count: with 10
            // entries the third gives 56. An empty zip never enters the loop, so the division
            // never runs with a zero count.
            this.worker = new BackgroundWorker();
            this.worker.WorkerSupportsCancellation = true;
            this.worker.RunWorkerCompleted += this.ExtractJDPCompleted;
            this.worker.DoWork += (object o, DoWorkEventArgs ev) => {
                
                using (ZipFile zip = ZipFile.Read(this.jdpFile))
                {
                    int n = 0;
                    foreach (ZipEntry e in zip)
                    {
                        // Checked before each entry; setting ev.Cancel makes the completion
                        // handler see a cancelled run rather than an error.
                        if (this.canceled)
                        {
                            ev.Cancel = true;
                            return;
                        }
                        ExtractEntry(e, this.jdpFolder);
                        n++;
                        int p = 50 + (20 * n / zip.Count);
                        if (this.progress != p)
                        {
                            this.progress = p;
                            // Skips the report when Cancel arrived while this entry was being
                            // written.
                            if (!this.canceled)
                            {
                                this.ProgressUpdated();
                            }
                        }
                    }

                }
            };

            this.worker.RunWorkerAsync();
        }
        
        /// <summary>
        /// Does nothing by default; subclasses override it to continue the chain.
        /// </summary>
        protected virtual void ExtractJDPCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        // -----------------------------------
        //  epub file
        // -----------------------------------


        protected void ExtractEpub()
        {

            // Same loop as ExtractJDP over epubFile into epubFolder, in the 70–90 band: 4 entries
            // give 75, 80, 85, 90.
            this.worker = new BackgroundWorker();
            this.worker.WorkerSupportsCancellation = true;
            this.worker.RunWorkerCompleted += this.ExtractEpubCompleted;
            this.worker.DoWork += (object o, DoWorkEventArgs ev) => {
                
                using (ZipFile zip = ZipFile.Read(this.epubFile))
                {
                    int n = 0;
                    foreach (ZipEntry e in zip)
                    {
                        if (this.canceled)
                        {
                            ev.Cancel = true;
                            return;
                        }
                        ExtractEntry(e, this.epubFolder);
                        n++;
                        int p = 70 + (20 * n / zip.Count);
                        if (this.progress != p)
                        {
                            this.progress = p;
                            if (!this.canceled)
                            {
                                this.ProgressUpdated();
                            }
                        }
                    }

                }
            };

            this.worker.RunWorkerAsync();
        }
        
        
        // -----------------------------------
        //  thumbnails file
        // -----------------------------------


        protected void ExtractThumbnails()
        {
            // Unzips thumbnailsFile into thumbnailsFolder without progress reports and builds
            // thumbnails.json, numbering entries from 1 in zip order: a.jpg and b.jpg give
            // {"thumbnails":{"1":"<url>/a.jpg","2":"<url>/b.jpg"}}.
            this.worker = new BackgroundWorker();
            this.worker.WorkerSupportsCancellation = true;
            this.worker.RunWorkerCompleted += this.ExtractThumbnailsCompleted;
            this.worker.DoWork += (object o, DoWorkEventArgs ev) =>
            {

                string thumbsJSON = "{\"thumbnails\":{";
                int thumbCount = 1;
                using (ZipFile zip = ZipFile.Read(this.thumbnailsFile))
                {
                    foreach (ZipEntry e in zip)
                    {
                        if (this.canceled)
                        {
                            ev.Cancel = true;
                            return;
                        }
                        // A comma precedes every pair except the first.
                        if (thumbCount > 1)
                        {
                            thumbsJSON += ",";
                        }
                        thumbsJSON += "\"" + thumbCount + "\":\"" + this.thumbnailsFolderURL + "/" + e.FileName + "\"";

                        ExtractEntry(e, this.thumbnailsFolder);

                        thumbCount++;
                    }
                }

                thumbsJSON += "}}";
                

                // write thumb.json file
                string thumbsFile = Path.Combine(this.thumbnailsFolder,"thumbnails.json");
                // Reached only after every entry is extracted; a cancel or an exception returns
                // earlier and leaves no json.
                File.WriteAllText(thumbsFile, thumbsJSON);

            };

            this.worker.RunWorkerAsync();
        }
    }
}
