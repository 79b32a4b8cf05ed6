/*
 * Downloads one book from the remote library and installs it under the local epubs root. The
 * download runs as a chain of callbacks: EpubDownloader fetches the epub zip, then the thumbnails
 * zip, then extracts both, then fetches the search index, and finally reports completion to the
 * DownloadManager. Each step starts the next from its completion handler, so only one
 * FileDownloader or extraction worker is live at a time. The shared `canceled` flag from
 * BookExtractor is checked at every handoff, and a cancelled chain stops without calling the
 * manager's completion or error methods.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using Ionic.Zip;

using MiraTec.Model.VO;


namespace MiraTec.Download
{
    abstract public class BookDownloader : BookExtractor
    {
        protected DownloadManager downloadManager;
        /// <summary>
        /// The transfer in progress, or null between steps. Each completion handler clears it, so
        /// Cancel only flags a transfer that is still running.
        /// </summary>
        protected FileDownloader fileDownloader;
        
        public BookDownloader(BookVO b, DownloadManager dlManager): base(b, dlManager.databaseHelper)
        {
            this.downloadManager = dlManager;
        }

        /// <summary>
        /// Called by the base class extraction loops on the worker thread, so the manager is
        /// notified from that thread.
        /// </summary>
        override protected void ProgressUpdated()
        {
            downloadManager.bookDownloadProgress(this);
        }

        /// <summary>
        /// Sets the shared cancel flag and asks any extraction worker to stop, then flags the live
        /// transfer so its read loop ends. The next completion handler sees `canceled` and ends the
        /// chain.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            if (fileDownloader != null)
            {
                fileDownloader.cancelled = true;

            }
        }

        public string readThumbnailsJSON()
        {
            // The JSON sits beside the cover: for url_cover "/epubs/7/cover.jpg" the path is the
            // epubs root plus "/epubs/7/thumbnails/thumbnails.json".
            string path = PathHelper.GetEpubsRootFolder() + book.url_cover.Substring(0, 1 + book.url_cover.LastIndexOf('/')) + "thumbnails/thumbnails.json";

            if (File.Exists(path))
            {
                return File.ReadAllText(path);
            }

            // Returns null when no thumbnails have been extracted for this book.
            return null;
        }

        abstract public void startDownload();
    }







    
    public class EpubDownloader : BookDownloader
    {
        string searchIndexFile;
        public EpubDownloader(BookVO b, DownloadManager dlManager) : base(b, dlManager) {}

        public override void startDownload()
        {
            Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download start : " + book.url_download);
            
            // epub
            string url = book.url_download;
            // The archive goes to a unique temp zip. Only its extracted entries end up in
            // epubFolder.
            this.epubFile = PathHelper.GetUniqueTempFilePath("zip");
            this.epubFolder = PathHelper.GetEpubsRootFolder() + book.url_prefix;
            // hasBeenDeleted starts true and stays true only when no folder for this book existed
            // before the download began.
            if(Directory.Exists(epubFolder))
            {
                hasBeenDeleted = false;
            }

            Directory.CreateDirectory(this.epubFolder);

            this.fileDownloader = new FileDownloader(url, epubFile);
            this.fileDownloader.ProgressEventHandler         += new EventHandler(DownloadProgress);
            this.fileDownloader.DownloadCompleteEventHandler += new EventHandler(EpubCompleted);
            this.fileDownloader.DownloadFile();
        }

        private void DownloadProgress(object sender, EventArgs e)
        {
            FileDownloader fileDownloader = (FileDownloader)sender;

            // The file transfer reports 0 to 100, and this phase maps it onto 0 to 70 of the
            // book's progress. For example, 50 becomes 35, leaving 70 to 90 for extraction.
            int newProgress = (int)(fileDownloader.progress * 0.7);
            if (this.progress != newProgress)
            {
                this.progress = newProgress;
                if (!canceled)
                {
                    downloadManager.bookDownloadProgress(this);
                }
            }
        }

        private void EpubCompleted(object sender, EventArgs e)
        {
            // Cleared first so that a later Cancel does not flag a downloader that has already
            // finished.
            this.fileDownloader = null;
            // A cancelled download ends quietly here, without notifying the manager.
            if (canceled)
            {
                return;
            }
            FileDownloader fileDownloader = (FileDownloader)sender;
            if (fileDownloader.error)
            {
                Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download error : " + book.url_download);
                // A failed epub transfer ends the chain. Thumbnails, extraction and the search
                // index are skipped.
                downloadManager.bookDownloadError(this);
                return;
            }

            DownloadThumbnails();
        }

        private void DownloadThumbnails()
        {
            string url = book.url_download;
            // The thumbnails zip is taken from the same remote directory as the epub:
            // "a/b/book.zip" becomes "a/b/thumbnails.zip".
            url = url.Substring(0, 1 + url.LastIndexOf('/')) + "thumbnails.zip";
            thumbnailsFolderURL = book.url_cover.Substring(0, 1 + book.url_cover.LastIndexOf('/')) + "thumbnails";

            this.thumbnailsFile = PathHelper.GetUniqueTempFilePath("zip");
            this.thumbnailsFolder = PathHelper.GetEpubsRootFolder() + thumbnailsFolderURL;
            Directory.CreateDirectory(this.thumbnailsFolder);

            this.fileDownloader = new FileDownloader(url, this.thumbnailsFile);
            this.fileDownloader.DownloadCompleteEventHandler += new EventHandler(ThumbnailsCompleted);
            this.fileDownloader.DownloadFile();
        }

        private void ThumbnailsCompleted(object sender, EventArgs e)
        {
            this.fileDownloader = null;
            if (canceled)
            {
                return;
            }
            FileDownloader fileDownloader = (FileDownloader)sender;
            if (fileDownloader.error)
            {
                // Missing thumbnails do not stop the book. A null thumbnailsFile makes
                // ExtractEpubCompleted skip thumbnail extraction.
                this.thumbnailsFile = null;
            }

            downloadManager.bookDownloadRemoteFilesCompleted(this);
            // delete marks the book deleted in the database and removes its epub folder,
            // thumbnails folder and search index before the fresh epub is extracted into
            // epubFolder.
            delete();
            ExtractEpub();
        }

        protected override void ExtractEpubCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.worker = null;
            if (canceled)
            {
                delete();
                return;
            }
            
            // The temp zip is no longer needed once its entries are extracted.
            File.Delete(this.epubFile);
            
            OPFReader opfReader = new OPFReader();
            // Reads the package metadata from the extracted folder into the book object.
            opfReader.Read(book, this.epubFolder);

            if (this.thumbnailsFile != null)
            {
                ExtractThumbnails();
            } 
            else
            {
                DownloadSearchIndex();
            }
        }

        protected override void ExtractThumbnailsCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.worker = null;
            if (canceled)
            {
                delete();
                return;
            }

            File.Delete(this.thumbnailsFile);

            DownloadSearchIndex();
        }

        private void DownloadSearchIndex()
        {
            string url = book.url_download;
            url = url.Substring(0, 1 + url.LastIndexOf('/')) + "search-1.db";
            var searchIndexFileURL = book.url_cover.Substring(0, 1 + book.url_cover.LastIndexOf('/')) + "search-1.db";

            // Unlike the zips, the index is written straight to its final place beside the cover,
            // so a partial file has to be removed here.
            this.searchIndexFile = PathHelper.GetEpubsRootFolder() + searchIndexFileURL;

            string uploadFolder = Path.GetDirectoryName(this.searchIndexFile);
            Directory.CreateDirectory(uploadFolder);

            this.fileDownloader = new FileDownloader(url, this.searchIndexFile);
            this.fileDownloader.DownloadCompleteEventHandler += new EventHandler(SearchIndexCompleted);
            this.fileDownloader.DownloadFile();
        }

        private void SearchIndexCompleted(object sender, EventArgs e)
        {
            this.fileDownloader = null;
            if (canceled)
            {
                // A cancelled index download also leaves no partial file behind, and the manager
                // is not told.
                try
                {
                    File.Delete(this.searchIndexFile);
                }
                catch(Exception err) 
                {
                    Trace.WriteLine("Error removing index file : " + err.Message);
                }
                return;
            }

            FileDownloader fileDownloader = (FileDownloader)sender;

            // A failed index is removed but is not fatal, so the book is still reported complete
            // below.
            if (fileDownloader.error)
            {
                if (File.Exists(searchIndexFile))
                {
                    try
                    {
                        File.Delete(this.searchIndexFile);
                    }
                    catch(Exception err) 
                    {
                        Trace.WriteLine("Error removing index file : " + err.Message);
                    }
                }
            }

            Trace.WriteLine("Book download complete : " + book.url_download);
            downloadManager.bookDownloadCompleted(this);
        }
    }
}
