/*
 * Downloads a book package (.jdp) from the book's url_local_cache into the book folder, unpacks
 * it, then unpacks the epub and optional thumbnails zip it contains. Each step starts the next
 * from its completion handler: download (progress 0–50), jdp extraction (50–70), package.json
 * checks, epub extraction (70–90), OPF reading, thumbnails, then bookDownloadCompleted on the
 * DownloadManager. A download error, jdp extraction error, id mismatch or bad epub path clears
 * url_local_cache, removes this downloader from the manager's list and asks the manager to start
 * the book again. A cancel deletes the book's files once the current step ends.
 */
using MiraTec.Model.VO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace MiraTec.Download
{
    public class JDPDownloader : BookDownloader
    {
        public JDPDownloader(BookVO b, DownloadManager dlManager) : base(b, dlManager)
        {
            this.fromProxy = true;

        }

        public override void startDownload()
        {
            // Clearing earlier files also removes any old book.jdp, so the append-mode download
            // starts from an empty file.
            delete();

            String url = this.book.url_local_cache;

            this.jdpFile = Path.Combine(this.bookFolder, "book.jdp");

            this.fileDownloader = new FileDownloader(url, this.jdpFile);
            this.fileDownloader.ProgressEventHandler += DownloadProgress;
            this.fileDownloader.DownloadCompleteEventHandler += JDPCompleted;
            fileDownloader.DownloadFile();
        }

        private void DownloadProgress(object sender, EventArgs e)//Download progress
        {
            // File progress is halved into the 0–50 band: 37% downloaded gives 18.
            int p = (int)(((FileDownloader)sender).progress * 0.5);//Download weight 50%
            if (this.progress != p)
            {
                this.progress = p;
                if (!this.canceled)
                {
                    downloadManager.bookDownloadProgress(this);
                }
            }
        }


        private void JDPCompleted(object sender, EventArgs e)
        {
            // Dropped so that a later Cancel no longer reaches a finished download.
            this.fileDownloader = null;

            if (this.canceled)
            {
                delete();
                return;
            }

            if (((FileDownloader)sender).error)
            {
                Trace.WriteLine("JDP download error : " + this.book.url_local_cache);
                //jdp has a bad url in db, we clean values and try again
                this.book.url_local_cache = null;
                this.downloadManager.bookDownloaders.Remove(this);
                this.downloadManager.startBookDownload(this.book);
            }
            else
            {
                // The jdp unpacks directly into bookFolder, where package.json, the epub and
                // thumbnails.zip are then looked for.
                this.jdpFolder = this.bookFolder;
                ExtractJDP();
            }
        }

        protected override void ExtractJDPCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.worker = null;

            // Cancellation stops the chain; extraction errors (e.Error) restart the download
            // like a download error.
            if (this.canceled)
            {
                delete();
                return;
            }

            if (e.Error != null)
            {
                Trace.WriteLine("JDP extract error : " + this.book.url_local_cache);
                this.book.url_local_cache = null;
                this.downloadManager.bookDownloaders.Remove(this);
                this.downloadManager.startBookDownload(this.book);
                return;
            }

            // we remove jdp file
            File.Delete(this.jdpFile);


            // setting up vars 
            String jdpPackageFile = Path.Combine(this.bookFolder, "package.json");
            // package.json must name this book's id, gives the epub zip's name and supplies
            // updated_at; it is deleted once read.
            JDPPackage package = JsonConvert.DeserializeObject<JDPPackage>(File.ReadAllText(jdpPackageFile));
            File.Delete(jdpPackageFile);

            if (package.id != this.book.id)
            {
                Trace.WriteLine("JDP download error : different id ! JDP id = '" + package.id + "' book id ='" + this.book.id + "'");
                //jdp has a bad url in db, we clean values and try again
                this.book.url_local_cache = null;
                this.downloadManager.bookDownloaders.Remove(this);
                this.downloadManager.startBookDownload(this.book);
                return;
            }


            // setting update date in book.updated_at (jdp source only)
            this.book.updated_at = package.updated_at;


            // package.epub is used as a file name, so a value leading outside bookFolder is
            // refused before use.
            if (!IsInsideFolder(this.bookFolder, Path.Combine(this.bookFolder, package.epub)))
            {
                Trace.WriteLine("JDP download error : invalid epub path '" + package.epub + "'");
                //jdp has bad content, we clean values and try again
                this.book.url_local_cache = null;
                this.downloadManager.bookDownloaders.Remove(this);
                this.downloadManager.startBookDownload(this.book);
                return;
            }

            this.epubFile = Path.Combine(this.bookFolder, package.epub);
            // The epub unpacks into root + url_prefix, the child folder whose parent is
            // bookFolder.
            this.epubFolder = PathHelper.GetEpubsRootFolder() + this.book.url_prefix;


            this.thumbnailsFile = Path.Combine(this.bookFolder, "thumbnails.zip");
            this.thumbnailsFolder = Path.Combine(this.bookFolder, "thumbnails");
            // Example: url_cover /epubs/42/cover.jpg gives /epubs/42/thumbnails as the prefix
            // stored in thumbnails.json.
            this.thumbnailsFolderURL = this.book.url_cover.Substring(0, 1 + this.book.url_cover.LastIndexOf('/')) + "thumbnails";

            ExtractEpub();
        }


        protected override void ExtractEpubCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.worker = null;

            if (this.canceled)
            {
                delete();
                return;
            }

            // we remove epub zip file
            File.Delete(this.epubFile);


            OPFReader opfReader = new OPFReader();
            opfReader.Read(book, this.epubFolder);

            // Thumbnails are optional: without thumbnails.zip the download ends here.
            if (File.Exists(this.thumbnailsFile))
            {
                ExtractThumbnails();
            }
            else
            {
                EndDownload();
            }

        }


        protected override void ExtractThumbnailsCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.worker = null;

            if (this.canceled)
            {
                delete();
                return;
            }

            // we remove thumbnails zip file
            File.Delete(this.thumbnailsFile);

            EndDownload();

        }
        


        /// <summary>
        /// Same check as in BookExtractor, whose copy is private and so not visible here.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Final step: the manager is told the book is ready.
        /// </summary>
        private void EndDownload()
        {
            Trace.WriteLine("JDP download complete : " + this.book.url_local_cache);

            this.downloadManager.bookDownloadCompleted(this);
        }
    }
}
