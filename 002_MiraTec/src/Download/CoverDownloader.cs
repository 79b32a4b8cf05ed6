/*
 * Fetches a book's cover image asynchronously and reports success or failure to the
 * DownloadManager.
 */
using MiraTec.Model.VO;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace MiraTec.Download
{
    public class CoverDownloader
    {
        public BookVO book;
        private DownloadManager downloadManager;
        private String url;
        public CoverDownloader(BookVO b, DownloadManager dlManager)
        {
            this.book = b;
            this.downloadManager = dlManager;
        }

        public void startDownload()
        {
            WebClient client = new WebClient();
            client.DownloadFileCompleted += Completed;

             // The cover URL is the download URL's folder plus cover.jpg: a/b/book.jdp becomes
             // a/b/cover.jpg.
             this.url = this.book.url_download;
             this.url = this.url.Substring(0, 1+ this.url.LastIndexOf('/'));
             this.url += "cover.jpg";

            // Saved at root + url_cover; the folder is created first so the target folder exists
            // when the file is written.
            String savePath = PathHelper.GetEpubsRootFolder() + this.book.url_cover;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(savePath));

            client.DownloadFileAsync(new Uri(this.url), savePath);
        }

        /// <summary>
        /// Runs when the async download ends: an error is traced with the URL and reported through
        /// coverDownloadError, otherwise coverDownloadCompleted is called.
        /// </summary>
        void Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error!=null)
            {
                Trace.WriteLine("Cover download error : " + this.url + " -- " + e.Error.Message);
                this.downloadManager.coverDownloadError(this);
            }else
            {
                this.downloadManager.coverDownloadCompleted(this);
            }
        }
    }
}
