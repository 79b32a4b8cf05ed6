/*
 * Answers local "pubdistrib" requests, either from data a subclass fills in or by forwarding the
 * request to the remote distribution server. A subclass sets responseContent and the status fields
 * while it processes a request, or it calls ProcessHttpRequest. That method copies the method, the
 * Authorization header and the body into an HttpWebRequest and waits for the answer on a
 * thread-pool callback. The answer or a 45-second timeout then leads once to HttpRequestProcessed,
 * where subclasses resume the browser's request. The browser next asks for headers, where the body
 * is turned into UTF-8 bytes, and then reads those bytes in chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using Chromium;
using Chromium.WebBrowser;
using System.Runtime.InteropServices;
using System.Threading;
using Chromium.Event;
using MiraTec.Properties;

namespace MiraTec.ResourceHandler.PubDistrib
{
    abstract class PubDistribResourceHandler : GARDEVELResourceHandler
    {
        /// <summary>
        /// Read position in responseBytes; ReadResponseHandler advances it by one chunk per call.
        /// </summary>
        private int bytesDone = 0;
        /// <summary>
        /// Set only when GetResponseHeadersHandler finds responseContent, so it stays null when
        /// there is no body.
        /// </summary>
        private byte[] responseBytes;

        /// <summary>
        /// Stored by subclasses that forward requests, so HttpRequestProcessed can resume the
        /// browser request later from another thread.
        /// </summary>
        protected CfxCallback callback;
        protected HttpWebRequest request;
        protected HttpWebResponse response;
        protected string responseContent;
        /// <summary>
        /// Defaults to 404 Not Found and stays so unless a subclass or a JSON answer from the
        /// server replaces it.
        /// </summary>
        protected int responseStatusCode = 404;
        protected string responseStatusText = "Not Found";

        /// <summary>
        /// Guards CallHttpRequestProcessed so that the timeout and the response callback cannot
        /// both call HttpRequestProcessed.
        /// </summary>
        private Boolean HttpRequestProcessedCalled = false;
        private readonly object httpRequestProcessedLock = new object();

        public PubDistribResourceHandler()
        {
            // Both events are wired here, so every subclass serves its body through the same
            // header and read logic.
            GetResponseHeaders += this.GetResponseHeadersHandler;
            ReadResponse += this.ReadResponseHandler;
        }

        protected void ProcessHttpRequest(CfxRequest cfxRequest, bool addContext = false)
        {
            // In USB or standalone mode nothing is sent: HttpRequestProcessed runs at once, on the
            // caller's thread, with no body and the 404 default.
            if(Settings.Default.ModeUSB || Settings.Default.ModeStandalone)
            {
                HttpRequestProcessed();
                return;
            }
            string prefix = "http://localhost/pubdistrib";
            string pubDistribPath = cfxRequest.Url.Remove(0, prefix.Length);
            if (addContext)
            {
                // Rewrites the context query value only when the caller asks for it.
                pubDistribPath = pubDistribPath.Replace("context=web", "context=win7");
            }

            RequestState state = new RequestState();
            request = (HttpWebRequest)HttpWebRequest.Create(Config.PubDistribURL + pubDistribPath);
            // The timeout callback reaches the request through this state object so that it can
            // abort it.
            state.Request = this.request;

            request.Method = cfxRequest.Method;

            request.Accept = "application/json";
            request.ContentType = "application/json";
            request.KeepAlive = true;
            request.Headers.Add("X-Requested-With", "XMLHttpRequest");

            // Only the first Authorization header is copied; no other header from the browser is
            // forwarded.
            foreach(string[] header in cfxRequest.GetHeaderMap())
            {
                if(header[0] == "Authorization")
                {
                    request.Headers.Add("Authorization", header[1]);
                    break;
                }
            }

            // The body is written synchronously, before the response is requested, and
            // ContentLength is the UTF-8 byte count, not the character count.
            string postData = ReadPostData(cfxRequest);
            if (postData != null)
            {
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = byteArray.Length;
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
            }

            // Waits up to 45000 ms on the async handle, once. If the response arrives first,
            // RequestTimeoutCallback runs with timedout false and does nothing; otherwise it
            // aborts the request.
            ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(new AsyncCallback(this.HttpRequestCallBack), null).AsyncWaitHandle, this.RequestTimeoutCallback, state, 45000, true);
        }

        private void RequestTimeoutCallback(object state, bool timedout)
        {
            if(timedout)
            {
                System.Diagnostics.Trace.WriteLine("PubDistribResourceHandler : Request timeout");
                RequestState requestState = (RequestState)state;

                if (requestState != null && requestState.Request != null)
                {
                    // Abort makes EndGetResponse in HttpRequestCallBack fail, and that method's
                    // finally also calls CallHttpRequestProcessed; the flag lets only the first
                    // call through.
                    requestState.Request.Abort();
                }

                CallHttpRequestProcessed();
            }
        }

        private void HttpRequestCallBack(IAsyncResult result)
        {
            System.Diagnostics.Trace.WriteLine("PubDistribResourceHandler - result from : " + request.RequestUri);
            try
            {
                this.response = request.EndGetResponse(result) as HttpWebResponse;

                // Only a response typed "application/json", with or without parameters such as a
                // charset, is read. Any other content type keeps the 404 default.
                if (this.response.ContentType != null && this.response.ContentType.Split(';')[0].Trim().Equals("application/json", StringComparison.OrdinalIgnoreCase))
                {
                    using (Stream stream = this.response.GetResponseStream())
                    {
                        StreamReader streamReader = new StreamReader(stream);
                        this.responseContent = streamReader.ReadToEnd();
                    }

                    this.responseStatusCode = (int)this.response.StatusCode;
                    this.responseStatusText = this.response.StatusDescription;
                }
            }
            catch (WebException webException)
            {
                System.Diagnostics.Trace.WriteLine("WebException raised!");
                System.Diagnostics.Trace.WriteLine(webException.Message);

                // A protocol error, such as a 401 or 500 reply, still carries a response, so its
                // status is passed on to the browser, though its body is not read. Other failures,
                // such as an aborted request, keep the 404 default.
                if (webException.Status == WebExceptionStatus.ProtocolError)
                {
                    this.response = (HttpWebResponse)webException.Response;
                    System.Diagnostics.Trace.WriteLine("Errorcode: " + (int)this.response.StatusCode);
                    this.responseStatusCode = (int)this.response.StatusCode;
                    this.responseStatusText = this.response.StatusDescription;
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("Error: " + webException.Status + "");
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Exception raised!");
                System.Diagnostics.Trace.WriteLine("Source : " + e.Source);
                System.Diagnostics.Trace.WriteLine("Message : " + e.Message);
            }
            finally
            {
                if (this.response != null)
                {
                    this.response.Close();
                }
                // Runs on success and failure alike, so the browser request is resumed once a
                // response or an error arrives.
                CallHttpRequestProcessed();
            }
        }

        private void CallHttpRequestProcessed()
        {
            lock (httpRequestProcessedLock)
            {
                // The check and the set happen under the lock; the subclass hook runs outside it.
                if (HttpRequestProcessedCalled) return;

                HttpRequestProcessedCalled = true;
            }
            HttpRequestProcessed();
        }

        protected virtual void HttpRequestProcessed()
        {
            // override to get custom behavior
        }

        protected void GetResponseHeadersHandler(object sender, CfxGetResponseHeadersEventArgs e)
        {
            // ResponseLength must be a byte count, not a character count: a body of "é" gives 2
            // bytes.
            if (responseContent != null)
            {
                responseBytes = Encoding.UTF8.GetBytes(responseContent);
                e.ResponseLength = responseBytes.Length;
            }
            else
            {
                e.ResponseLength = 0;
            }

            // Set Http response header: only the reading app's own origin may read the answers of
            // the intern pub distrib.
            List<string[]> headers = e.Response.GetHeaderMap();
            headers.Add(new string[] { "Access-Control-Allow-Origin", "http://localhost" });
            e.Response.SetHeaderMap(headers);

            // The MIME type is always JSON, even for an empty body.
            e.Response.MimeType = "application/json";
            e.Response.Status = responseStatusCode;
            e.Response.StatusText = responseStatusText;
        }

        protected void ReadResponseHandler(object sender, CfxReadResponseEventArgs e)
        {
            // Copies at most e.BytesToRead bytes per call, starting where the last call stopped.
            // For example, 10000 bytes read 4096 at a time arrive as 4096, 4096 and 1808.
            int numBytesToRead = responseBytes.Length - bytesDone;

            if (numBytesToRead > e.BytesToRead)
                numBytesToRead = e.BytesToRead;

            Marshal.Copy(responseBytes, bytesDone, e.DataOut, numBytesToRead);

            e.BytesRead = numBytesToRead;
            bytesDone += numBytesToRead;
            e.SetReturnValue(true);
        }
    }
}
