/*
 * Downloads one URL into one file over HTTP, resuming from the bytes already in the file and
 * retrying after a pause while attempts keep receiving data. DownloadFile opens the file in append
 * mode and sends a Range request; GetResponseCallback, run as the asynchronous callback, streams
 * the body to disk and raises ProgressEventHandler on each new percent. Its finally block chooses
 * between success, a 20-second retry through OnTimedEvent, cancellation and failure. Both end
 * states raise DownloadCompleteEventHandler, with error telling them apart, so a handler must be
 * attached before DownloadFile since it is invoked without a null check.
 */
using MiraTec.Model.VO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Timers;

namespace MiraTec.Download
{
    public class FileDownloader
    {

        public event EventHandler ProgressEventHandler;
        public event EventHandler DownloadCompleteEventHandler;
        

        private Timer timer;
        private String downloadUrl;
        private String downloadFilePath;
        /// <summary>
        /// Expected total size in bytes; -1 until the first response with a positive length.
        /// </summary>
        private long downloadFileSize;
        private FileStream downloadFileStream;
        /// <summary>
        /// True once the current attempt has written any data; decides whether an incomplete result
        /// is retried.
        /// </summary>
        private bool mustRetryDownload;
        public int progress;
        public bool error;
        /// <summary>
        /// Set from outside (BookDownloader.Cancel); both the read loop and the retry timer check
        /// it.
        /// </summary>
        public bool cancelled;
        /// <summary>
        /// A read buffer of 1,024,000 bytes.
        /// </summary>
        private const int bufferSize = 1024 * 1000;

        

        public FileDownloader(String url, String filePath)
        {
            this.downloadUrl = url;
            this.downloadFilePath = filePath;

            this.downloadFileSize = -1;
        }

       /// <summary>
       /// Called for the first attempt and again by each retry; append mode keeps the earlier
       /// bytes.
       /// </summary>
       public void DownloadFile()
        {
            mustRetryDownload = false;
            this.downloadFileStream = new FileStream(this.downloadFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(this.downloadUrl));
            // The range starts at the current file length: with 300 bytes on disk, the server is
            // asked for byte 300 onward.
            request.AddRange((int)this.downloadFileStream.Length);
            Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download start : " + this.downloadUrl + " -- range : "+ downloadFileStream.Length);
            request.BeginGetResponse(new AsyncCallback(GetResponseCallback), request);
        }

        private void GetResponseCallback(IAsyncResult asynchronousResult)
        {
            HttpWebResponse response = null;
            Stream responseStream = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;

                response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);

                // A full (non-partial) response restarts the file from the beginning.
                if (response.StatusCode == HttpStatusCode.OK && this.downloadFileStream.Length > 0)
                {
                    // FileMode.Create truncates the partial bytes before the full body is written,
                    // so no second copy is appended.
                    this.downloadFileStream.Close();
                    this.downloadFileStream = new FileStream(this.downloadFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                }

                // Only the first response's length is kept; a ranged response reports only the
                // remainder, so the bytes already in the file are added.
                if (this.downloadFileSize == -1 && response.ContentLength > 0)
                {
                    // Example: 300 bytes kept plus a ranged ContentLength of 700 gives 1000.
                    this.downloadFileSize = this.downloadFileStream.Length + response.ContentLength;
                }

                responseStream = response.GetResponseStream();

                int count;
                byte[] buffer = new byte[bufferSize];
                
                 // Stops after the current chunk when cancelled; data already written stays in the
                 // file for a later resume.
                 while (!cancelled && (count = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    mustRetryDownload = true;
                    this.downloadFileStream.Write(buffer, 0, count);
                    // Percentage of the expected total: 512,000 of 1,024,000 bytes gives 50.
                    int p = (int)(100 * this.downloadFileStream.Length / this.downloadFileSize);
                    if (this.progress != p)
                    {
                        // running for all data , we update progression only when percent change
                        this.progress = p;
                        Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " book downloading : " + p + "% [ " + downloadFileStream.Length + " / " + this.downloadFileSize + " ] " + this.downloadUrl);
                        if (this.ProgressEventHandler != null)
                        {
                            this.ProgressEventHandler(this, EventArgs.Empty);
                        }
                    }
                }

                responseStream.Close();
                response.Close();

            }
            catch (Exception ex)
            {
                
                Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download error : " + this.downloadUrl + " -- " + ex.Message);

                // Details of the exception and of any inner exception go to the trace, each field
                // numbered.
                String str = "[1]" + ex.ToString() + "\r\n";
                str += "[2]" + ex.Message + "\r\n";
                str += "[3]" + ex.Source + "\r\n";
                str += "[4]" + ex.HelpLink + "\r\n";
                str += "[5]" + ex.StackTrace + "\r\n";
                str += "[6]" + ex.TargetSite + "\r\n";
                str += "[7]" + ex.Data.ToString() + "\r\n";
                if (ex.InnerException != null)
                {
                    str += "Inner Exception : \r\n";
                    str += "[1]" + ex.InnerException.ToString() + "\r\n";
                    str += "[2]" + ex.InnerException.Message + "\r\n";
                    str += "[3]" + ex.InnerException.Source + "\r\n";
                    str += "[4]" + ex.InnerException.HelpLink + "\r\n";
                    str += "[5]" + ex.InnerException.StackTrace + "\r\n";
                    str += "[6]" + ex.InnerException.TargetSite + "\r\n";
                    str += "[7]" + ex.InnerException.Data.ToString() + "\r\n";
                }
                Trace.Write(str);
            }
            finally
            {
                if (responseStream != null)
                {
                    responseStream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
                // Length is read before closing; the outcome depends only on it matching the
                // expected size, whether or not an exception occurred.
                long state1 = this.downloadFileStream.Length;
                this.downloadFileStream.Close();
                if (state1 == this.downloadFileSize)
                {
                    Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download succes : " + this.downloadUrl);
                    error = false;
                    DownloadCompleteEventHandler(this, EventArgs.Empty);
                }else if (mustRetryDownload && !cancelled) // download has no complete, but we have receive data, we try again
                {
                    // Incomplete, but this attempt received data and was not cancelled: a timer
                    // retries after 20000 ms, so retries continue for as long as each one makes
                    // progress.
                    Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download retry in 20s : " + this.downloadUrl);
                    timer = new Timer(20000);
                    timer.Elapsed += OnTimedEvent;
                    timer.Start();
                }
                else
                {
                    // No data in this attempt, or cancelled: the download ends here, and error is
                    // false only when cancelled.
                    if (cancelled)
                    {
                        Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download cancelled : " + this.downloadUrl);
                        error = false;
                    }
                    else
                    {
                        Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download failed (no retry) : " + this.downloadUrl);
                        error = true;
                    }
                    DownloadCompleteEventHandler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Stopping the timer first makes it fire once. A cancel during the wait ends the download
        /// without error; otherwise DownloadFile resumes from the file's current length.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            timer.Stop();
            if (cancelled)
            {
                Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download cancelled : " + this.downloadUrl);
                error = false;
                DownloadCompleteEventHandler(this, EventArgs.Empty);
                return;
            }
            DownloadFile();
        }

    }
}
