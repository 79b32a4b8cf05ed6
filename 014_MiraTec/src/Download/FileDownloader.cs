/*
 * Downloads one URL to a file over HTTP, resuming when the connection breaks. Each attempt opens
 * the file for append and asks for the range starting at its current length. The response is
 * streamed into the file, and progress is raised as a whole percentage. When an attempt ends short
 * but received some bytes, a one-shot 20-second timer starts a new attempt. Otherwise
 * DownloadCompleteEventHandler fires once, with `error` set when the file is incomplete and the
 * transfer was not cancelled. Callers set `cancelled` to stop the loop.
 */
using System;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Timers;

namespace MiraTec.Download
{
    public class FileDownloader
    {
        /// <summary>
        /// Read buffer size in bytes. A new buffer is allocated for each response.
        /// </summary>
        const int bufferSize = 1024000;

        public event EventHandler ProgressEventHandler;
        public event EventHandler DownloadCompleteEventHandler;

        Timer timer;

        private string downloadUrl;
        private string downloadFilePath;
        private long downloadFileSize;
        private FileStream downloadFileStream;
        /// <summary>
        /// Reset at the start of every attempt and set once that attempt writes a byte. A retry
        /// happens only when the last attempt made progress.
        /// </summary>
        private bool mustRetryDownload;

        public int progress;
        public bool error;
        public bool cancelled;

        public FileDownloader(string url, string filePath)
        {
            this.downloadUrl = url;
            this.downloadFilePath = filePath;
            this.downloadFileSize = -1;
        }

        public void DownloadFile()
        {
            this.mustRetryDownload = false;
            // Append mode keeps the bytes of earlier attempts, which is what makes resuming
            // possible.
            this.downloadFileStream = new FileStream(this.downloadFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(this.downloadUrl));
            // Asks for the bytes from the current file length onward. For an empty file this is
            // the whole resource.
            request.AddRange((int)this.downloadFileStream.Length);
            
            Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download start : " + this.downloadUrl + " -- range : " + this.downloadFileStream.Length);

            request.BeginGetResponse(new AsyncCallback(GetResponseCallback), request);
        }

        void GetResponseCallback(IAsyncResult asynchronousResult)
        {
            HttpWebResponse response = null;
            Stream streamResponse = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
                response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);
                // A full (non-partial) response restarts the file from the beginning.
                if (response.StatusCode == HttpStatusCode.OK && this.downloadFileStream.Length > 0)
                {
                    this.downloadFileStream.Close();
                    this.downloadFileStream = new FileStream(this.downloadFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                }
                // The total size is taken only from the first response. Ranged responses
                // report just the remaining length, so the bytes already in the file are added.
                if (this.downloadFileSize == -1 && response.ContentLength > 0)
                {
                    this.downloadFileSize = this.downloadFileStream.Length + response.ContentLength;
                }

                streamResponse = response.GetResponseStream();
                byte[] streamRead = new byte[bufferSize];

                int count;
                // Stops at end of stream or as soon as `cancelled` is set between reads.
                while (!this.cancelled && (count = streamResponse.Read(streamRead, 0, streamRead.Length)) > 0)
                {
                    this.mustRetryDownload = true;
                    this.downloadFileStream.Write(streamRead, 0, count);

                    // Measured against the total fixed by the first response: 300,000 of 1,200,000
                    // bytes gives 25.
                    int newProgress = (int)(100 * this.downloadFileStream.Length / this.downloadFileSize);
                    if (this.progress != newProgress)
                    {
                        this.progress = newProgress;
                        Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " book downloading : " + newProgress + "% [ " + this.downloadFileStream.Length + " / " + this.downloadFileSize +  " ] " + this.downloadUrl);
                        if (this.ProgressEventHandler != null)
                        {
                            this.ProgressEventHandler(this, EventArgs.Empty);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download error : " + this.downloadUrl + " -- " + e.Message);

                string errorMessage  = "[1]" + e.ToString() + "\r\n";
                       errorMessage += "[2]" + e.Message + "\r\n";
                       errorMessage += "[3]" + e.Source + "\r\n";
                       errorMessage += "[4]" + e.HelpLink + "\r\n";
                       errorMessage += "[5]" + e.StackTrace + "\r\n";
                       errorMessage += "[6]" + e.TargetSite + "\r\n";
                       errorMessage += "[7]" + e.Data.ToString() + "\r\n";

                if (e.InnerException != null)
                {
                    errorMessage += "Inner Exception : \r\n";
                    errorMessage += "[1]" + e.InnerException.ToString() + "\r\n";
                    errorMessage += "[2]" + e.InnerException.Message + "\r\n";
                    errorMessage += "[3]" + e.InnerException.Source + "\r\n";
                    errorMessage += "[4]" + e.InnerException.HelpLink + "\r\n";
                    errorMessage += "[5]" + e.InnerException.StackTrace + "\r\n";
                    errorMessage += "[6]" + e.InnerException.TargetSite + "\r\n";
                    errorMessage += "[7]" + e.InnerException.Data.ToString() + "\r\n";
                }
                Trace.Write(errorMessage);
            }
            finally
            {
                if (streamResponse != null)
                {
                    streamResponse.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
                long downloadedSize = this.downloadFileStream.Length;
                this.downloadFileStream.Close();

                // A file that reaches the expected total counts as a success, even when the
                // attempt was cancelled.
                if (downloadedSize == this.downloadFileSize)
                {
                    Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download succes : " + this.downloadUrl);
                    this.error = false;
                    this.DownloadCompleteEventHandler(this, EventArgs.Empty);
                }
                else if (this.mustRetryDownload && !this.cancelled)
                {
                    Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download retry in 20s : " + this.downloadUrl);
                    // System.Timers.Timer raises Elapsed on a thread-pool thread, so the retry
                    // runs there.
                    timer = new Timer(20000); //retry in 20s  
                    timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
                    timer.Start();
                }
                else
                {
                    // A cancelled transfer completes without `error`, and so does an attempt that
                    // received nothing after a cancel.
                    if (this.cancelled)
                    {
                        Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download cancelled : " + this.downloadUrl);
                        this.error = false;
                    }
                    else
                    {
                        Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download failed (no retry) : " + this.downloadUrl);
                        this.error = true;
                    }
                    this.DownloadCompleteEventHandler(this, EventArgs.Empty);
                }
            }
        }

        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Stopped on the first tick so the timer fires only once per retry.
            this.timer.Stop();
            if (this.cancelled)
            {
                Trace.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download cancelled : " + this.downloadUrl);
                this.error = false;
                this.DownloadCompleteEventHandler(this, EventArgs.Empty);
                return;
            }
            DownloadFile();
        }
    }
}
