using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Threading;
using System.IO;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Chromium; 
using Chromium.Event;
using Newtonsoft.Json.Linq;

namespace MiraTec.ResourceHandler.PubDistrib
{
	/// <summary>
	/// Relays browser requests under /pubdistrib to Config.PubDistribURL and returns the JSON
	/// reply. Subclasses call ProcessHttpRequest and override HttpRequestProcessed to act once the
	/// reply is in.
	/// </summary>
	abstract class PubDistribResourceHandler : JDPResourceHandler
    {
        private int bytesDone;
        private byte[] responseBytes;

        protected CfxCallback callback;
        protected HttpWebRequest request;
        protected HttpWebResponse response;
        protected string responseContent;
        private Boolean HttpRequestProcessedCalled;
        private readonly object httpRequestProcessedLock = new object();
        protected int responseStatusCode = 404;
        protected string responseStatusText = "Not Found";

		public PubDistribResourceHandler() {
            GetResponseHeaders += new CfxGetResponseHeadersEventHandler(GetResponseHeadersHandler);
            ReadResponse += new CfxReadResponseEventHandler(ReadResponseHandler);
		}

        protected void ProcessHttpRequest(CfxRequest cfxRequest) {
            //If mode USB, Standalone
            if (Properties.Settings.Default.ModeUSB == true || Properties.Settings.Default.ModeStandalone == true)
            {
                HttpRequestProcessed();
                return;
            }

            String resourcePath = "http://localhost/pubdistrib";
            string path = cfxRequest.Url.Remove(0, resourcePath.Length);
			RequestState requestPayload = new RequestState();
            request = (HttpWebRequest)WebRequest.Create(Config.PubDistribURL + path);
            requestPayload.Request = request;
            request.Method = cfxRequest.Method;
            request.Accept = "application/json";
            request.ContentType = "application/json";
            request.KeepAlive = true;
            request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            // Only the first Authorization header is forwarded from the browser request.
            foreach (var header in cfxRequest.GetHeaderMap()) {
                if (header[0] == "Authorization") {
                    request.Headers.Add("Authorization", header[1]);
                    break;
                }
            }
            string postData = ReadPostData(cfxRequest);
                   
            if (postData != null){                
                var postBytes = Encoding.UTF8.GetBytes(postData);
                // ContentLength must be set before GetRequestStream; the body is written
                // synchronously before the response is requested.
                request.ContentLength = postBytes.Length;
                var stream = request.GetRequestStream();
                stream.Write(postBytes, 0, postBytes.Length);
                stream.Close();
            }

            IAsyncResult result = request.BeginGetResponse(new AsyncCallback(HttpRequestCallBack), null);
            // Waits 45000 ms, once. On timeout the request is aborted; both this path and
            // HttpRequestCallBack go through CallHttpRequestProcessed.
            ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, new WaitOrTimerCallback(RequestTimeoutCallback), requestPayload, 45000, true);
        }

        private void RequestTimeoutCallback(object state, bool timedout) {
            if (timedout) {
                Trace.WriteLine("PubDistribResourceHandler : Request timeout");
                // Abort the request
                RequestState state_req= (RequestState)state;
				if (state_req != null && state_req.Request != null){
					state_req.Request.Abort();
				}
                CallHttpRequestProcessed();
            }
        }

        private void HttpRequestCallBack(IAsyncResult result) {
            Trace.WriteLine("PubDistribResourceHandler - result from : " + request.RequestUri);
            try {
                response = request.EndGetResponse(result) as HttpWebResponse;
                // Only an "application/json" content type, with or without parameters such as
                // charset, is read.
                if (response.ContentType != null && response.ContentType.StartsWith("application/json", StringComparison.OrdinalIgnoreCase)) {
                    using (Stream data = response.GetResponseStream()) {
                        StreamReader reader = new StreamReader(data);
                        responseContent = reader.ReadToEnd();
                    }
                    responseStatusCode = (int)response.StatusCode;
                    responseStatusText = response.StatusDescription; 
                }   
            }
            catch (WebException ex){
                Trace.WriteLine("WebException raised!");
                Trace.WriteLine(ex.Message);
                // ProtocolError means the server answered with an error status, which is passed to
                // the browser; its body is not read.
                if (ex.Status == WebExceptionStatus.ProtocolError){
                    response = (HttpWebResponse)ex.Response;
                    Trace.WriteLine("Errorcode: " + (int)response.StatusCode);
                    responseStatusCode = (int)response.StatusCode;
                    responseStatusText = response.StatusDescription;
                }else{
                    Trace.WriteLine("Error: " + ex.Status);
                }
            }
            catch (Exception ex){
                Trace.WriteLine("Exception raised!");
                Trace.WriteLine("Source : " + ex.Source);
                Trace.WriteLine("Message : " + ex.Message);
			}
			finally {
        		if (response != null) {
                   	response.Close();
            	}		
                CallHttpRequestProcessed();
        	}
      	}

        /// <summary>
        /// The flag keeps HttpRequestProcessed to one call when both the timeout and the response
        /// callback fire.
        /// </summary>
        private void CallHttpRequestProcessed() {
			lock (httpRequestProcessedLock) {
				if (HttpRequestProcessedCalled) {
					return;
				}
				HttpRequestProcessedCalled = true;
			}
			HttpRequestProcessed();
		}

        virtual protected void HttpRequestProcessed() {
		}

        protected void GetResponseHeadersHandler(Object sender, CfxGetResponseHeadersEventArgs e){
            if (responseContent != null) {
                // responseBytes is set here, so ReadResponseHandler depends on this running first.
                responseBytes = Encoding.UTF8.GetBytes(responseContent);
                e.ResponseLength = responseBytes.Length;
            } else {
				e.ResponseLength = 0;
            }
            e.Response.MimeType = "application/json";
            e.Response.Status = responseStatusCode;
            e.Response.StatusText = responseStatusText;
        }

        protected void ReadResponseHandler(Object sender, CfxReadResponseEventArgs e) {
            int toIO = responseBytes.Length - bytesDone;
            if (toIO > e.BytesToRead){
                toIO = e.BytesToRead;
            }
            // bytesDone is the source offset, so successive reads continue where the previous one
            // stopped.
            Marshal.Copy(responseBytes, bytesDone, e.DataOut, toIO);
            e.BytesRead = toIO;
            bytesDone += toIO;
            e.SetReturnValue(true);
        }
    }
}
