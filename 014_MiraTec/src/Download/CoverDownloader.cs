/*
 * Fetches a book's cover image asynchronously with WebClient and saves it under the epubs root at
 * the book's url_cover path. The outcome is reported to the DownloadManager as either an error or
 * a completion.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Net;

using MiraTec.Model.VO;

namespace MiraTec.Download
{
    public class CoverDownloader
    {
        public BookVO book;

        private DownloadManager downloadManager;
        private string url;

        public CoverDownloader(BookVO b, DownloadManager dlManager)
        {
            book = b;
            this.downloadManager = dlManager;
        }

        public void startDownload()
        {
            WebClient wc = new WebClient();
            wc.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);

            url = book.url_download;
            // The cover is taken from the remote directory of the download URL: "a/b/book.zip"
            // becomes "a/b/cover.jpg".
            url = url.Substring(0, 1 + url.LastIndexOf('/')) + "cover.jpg";

            string filePath = PathHelper.GetEpubsRootFolder() + book.url_cover;
            string uploadFolder = Path.GetDirectoryName(filePath);
            // Creates the target directory first so the file can be written.
            Directory.CreateDirectory(uploadFolder);

            wc.DownloadFileAsync(new Uri(url), filePath);
        }

        void Completed(object sender, AsyncCompletedEventArgs e)
        {
            // Failures are logged with the URL and handed back to the manager.
            if (e.Error != null)
            {
                Trace.WriteLine("Cover download error : " + url + " -- " + e.Error.Message);
                downloadManager.coverDownloadError(this);
                return;
            }

            downloadManager.coverDownloadCompleted(this);
        }
    }
}
