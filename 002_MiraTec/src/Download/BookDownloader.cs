/*
 * Base for downloaders that also unpack: it holds the DownloadManager that receives progress and
 * the FileDownloader that Cancel must reach, and it reads back the thumbnails JSON that extraction
 * writes.
 */
using MiraTec.Model.VO;
using System;
using System.IO;

namespace MiraTec.Download
{
    public abstract class BookDownloader : BookExtractor
    {
        protected DownloadManager downloadManager;
        protected FileDownloader fileDownloader;

        public abstract void startDownload();

        public BookDownloader(BookVO b, DownloadManager dlManager) : base(b, dlManager.databaseHelper)
        {
            this.downloadManager = dlManager;
        }

        protected override void ProgressUpdated()
        {
            this.downloadManager.bookDownloadProgress(this);
        }

        /// <summary>
        /// Besides the extractor's flag and worker, the running HTTP transfer is flagged too, which
        /// stops its read loop and keeps FileDownloader from scheduling a retry.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            if (this.fileDownloader!=null)
            {
                this.fileDownloader.cancelled = true;
            }
        }
        
        public String readThumbnailsJSON()
        {
            // Example: url_cover /epubs/42/cover.jpg gives root +
            // /epubs/42/thumbnails/thumbnails.json, the file ExtractThumbnails writes; null is
            // returned when it is absent.
            String thumbsFolder = PathHelper.GetEpubsRootFolder() + this.book.url_cover.Substring(0, 1 + this.book.url_cover.LastIndexOf('/')) + "thumbnails/thumbnails.json";
            if (File.Exists(thumbsFolder))
            {
                return File.ReadAllText(thumbsFolder);
            }
            else
            {
                return null;
            }
        }
    }
}
