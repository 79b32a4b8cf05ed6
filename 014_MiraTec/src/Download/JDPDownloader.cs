using MiraTec.Model.VO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json;
using Ionic.Zip;
namespace MiraTec.Download
{
   /// <summary>
   /// Steps run in order: download book.jdp, extract it, extract the epub, then the optional
   /// thumbnails. A cancel seen in any completion handler calls delete() and stops the chain.
   /// </summary>
   public class JDPDownloader : BookDownloader
    {
        public JDPDownloader(BookVO b, DownloadManager dlManager) : base(b, dlManager)
        {
        }

        override public void startDownload()
        {
            delete();
            string source = book.url_local_cache;
            jdpFile = Path.Combine(bookFolder, "book.jdp");
            fileDownloader = new FileDownloader(source, jdpFile);
            fileDownloader.ProgressEventHandler += new EventHandler(DownloadProgress);
            fileDownloader.DownloadCompleteEventHandler += new EventHandler(JDPCompleted);
            fileDownloader.DownloadFile();
        }

        private void DownloadProgress(object sender, EventArgs e)
        {
            var fd = (FileDownloader)sender;
            // Halves the file download progress, so 80 becomes 40. The manager is notified only
            // when this whole number changes.
            var newProgress = (int)(fd.progress * 0.5);

            if (progress != newProgress)
            {
                progress = newProgress;
                if (!canceled)
                {
                    downloadManager.bookDownloadProgress(this);
                }
            }
        }

        private void JDPCompleted(object sender, EventArgs e)
        {
            fileDownloader = null;
            if (canceled)
            {
                delete();
                return;
            }

            FileDownloader fd = (FileDownloader)sender;
            if (fd.error)
            {
                Trace.WriteLine("JDP download error : " + book.url_local_cache);
                // Clearing the cached URL makes the restarted download move to another source
                // instead of retrying this one.
                book.url_local_cache = null;
                downloadManager.bookDownloaders.Remove(this);
                downloadManager.startBookDownload(book);  // next URL or browse library download
                return;
            }

            jdpFolder = bookFolder;
            ExtractJDP();
        }

        protected override void ExtractJDPCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            worker = null;
            if (canceled)
            {
                delete();
                return;
            }

            if (e.Error != null)
            {
                Trace.WriteLine("JDP extract error : " + book.url_local_cache);
                book.url_local_cache = null;
                downloadManager.bookDownloaders.Remove(this);
                downloadManager.startBookDownload(book);
                return;
            }

            File.Delete(jdpFile);
            var b = Path.Combine(bookFolder, "package.json");
            var json = File.ReadAllText(b);
            var p = JsonConvert.DeserializeObject<JDPPackage>(json);
            File.Delete(b);

            if (p.id != book.id)
            {
                Trace.WriteLine("JDP download error : different id ! JDP id = '" + p.id + "' book id ='" + book.id + "'");
                downloadManager.bookDownloaders.Remove(this);
                book.url_local_cache = null;  // avoid infinite loop 
                downloadManager.startBookDownload(book);
                return;
            }

            var epubPath = Path.Combine(bookFolder, p.epub);
            // p.epub comes from the package, so it is resolved and checked before anything is
            // written from it.
            if (!IsInsideFolder(bookFolder, epubPath))
            {
                Trace.WriteLine("JDP download error : epub path outside book folder ! epub = '" + p.epub + "'");
                downloadManager.bookDownloaders.Remove(this);
                book.url_local_cache = null;  // avoid infinite loop 
                downloadManager.startBookDownload(book);
                return;
            }

            book.updated_at = p.updated_at;
            epubFile = epubPath;
            epubFolder = PathHelper.GetEpubsRootFolder() + book.url_prefix;
            thumbnailsFile = Path.Combine(bookFolder, "thumbnails.zip");
            thumbnailsFolder = Path.Combine(bookFolder, "thumbnails");
            // A cover URL of a/b/cover.jpg gives a/b/thumbnails. With no '/', the result is just
            // "thumbnails".
            thumbnailsFolderURL = book.url_cover.Substring(0, 1 + book.url_cover.LastIndexOf('/')) + "thumbnails";

            ExtractEpub();
        }

        protected override void ExtractEpubCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            worker = null;
            if (canceled)
            {
                delete();
                return;
            }

            File.Delete(epubFile);
            var opfReader = new OPFReader();
            opfReader.Read(book, epubFolder);

            // Thumbnails are optional, so without the zip the download ends here.
            if (File.Exists(thumbnailsFile))
            {
                ExtractThumbnails();
                return;
            }

            EndDownload();
        }

        protected override void ExtractThumbnailsCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            worker = null;
            if (canceled)
            {
                delete();
                return;
            }

            File.Delete(thumbnailsFile);
            EndDownload();
        }

        /// <summary>
        /// True only when the full path of path lies under folder, ignoring case. Relative paths
        /// and ".." segments are resolved first, and an empty or null folder means the current
        /// directory.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var root = string.IsNullOrEmpty(folder) ? Directory.GetCurrentDirectory() : Path.GetFullPath(folder);
            // Without the trailing separator, a root of C:\books\a would also match a sibling such
            // as C:\books\ab\x.epub.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void EndDownload()
        {
            Trace.WriteLine("JDP download complete : " + book.url_local_cache);
            downloadManager.bookDownloadCompleted(this);
        }
    }
}
