using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

using MiraTec.Properties;

using Newtonsoft.Json;

namespace MiraTec.Synchro
{
	/// <summary>
	/// Holds a single request, delegate and completion flag, so each worker runs one request at a
	/// time. A new request overwrites the previous one's state.
	/// </summary>
	abstract class SynchroWorker
	{
		/// <summary>
		/// 20000 ms = 20 s. This limits only the wait for the response; the synchronous body upload
		/// is not covered.
		/// </summary>
		private const int SYNCHRO_TIMEOUT = 20000;	

		protected string username;
		protected string bookId;
		protected DatabaseHelper databaseHelper;
		protected bool cancelled = false;

		private HttpWebRequest request;
		private HttpRequestDelegate httpRequestDelegate;
		private bool HttpRequestProcessedCalled;
		private readonly object processedLock = new object();

		protected string responseContent;

		/// <summary>
		/// Requires dbHelper.currentUser to be non-null.
		/// </summary>
		public SynchroWorker(string id, DatabaseHelper dbHelper)
		{
			this.username = dbHelper.currentUser.username;
			this.bookId = id;
			this.databaseHelper = dbHelper;
		}

		/// <summary>
		/// Only sets the flag for subclasses to check; an in-flight request keeps running.
		/// </summary>
		public void Cancel()
		{
			this.cancelled = true;
		}

		protected void ProcessHttpRequest(string urlLeaf, string method, object data, bool serializeData, HttpRequestDelegate requestDelegate)
		{
			ProcessHttpRequestContentType(urlLeaf, method, "application/json", data, serializeData, requestDelegate);
		}

		protected void ProcessHttpRequestContentType(string urlLeaf, string method, string contentType, object data, bool serializeData, HttpRequestDelegate requestDelegate)
		{
			httpRequestDelegate = requestDelegate;

            // Demo, USB and standalone modes never touch the network. The delegate gets false
            // synchronously on the caller's thread.
            if (Settings.Default.ModeDemo || Settings.Default.ModeUSB || Settings.Default.ModeStandalone)
			{
				httpRequestDelegate.Invoke(false);
				return;
			}

			// Reset so that this request's completion or timeout reports exactly once.
			HttpRequestProcessedCalled = false;
			RequestState state = new RequestState();

			request = (HttpWebRequest)WebRequest.Create(Config.PubDistribURL + Settings.PUBDISTRIB_API + urlLeaf);
			state.Request = request;
			request.Method = method;
			request.Accept = "application/json";
			request.ContentType = contentType;
			request.KeepAlive = true;
			request.Headers.Add("X-Requested-With", "XMLHttpRequest");
			request.Headers.Add("Authorization", databaseHelper.currentUserAuthorizationHeader);

			if (data != null)
			{
				byte[] requestData;

				if(serializeData)
				{
					String dataStr = JsonConvert.SerializeObject(data);
					requestData = Encoding.UTF8.GetBytes(dataStr);
				}
				else
				{
					// With serializeData false, data must be a byte[]; any other type leaves
					// requestData null.
					requestData = data as byte[];
				}

				// HttpWebRequest needs ContentLength set before GetRequestStream.
				request.ContentLength = requestData.Length;
				try
				{
					using (Stream stream = request.GetRequestStream())
					{
						stream.Write(requestData, 0, requestData.Length);
						stream.Close();
					}
				}
				catch (Exception e)
				{
					if (!(e is WebException) && !(e is IOException))
					{
						throw;
					}
					Trace.WriteLine("Synchro worker - Exception raised while sending : " + e.Message);
					CallHttpRequestProcessed(false);
					return;
				}
			}

			Trace.WriteLine("Synchro worker : " + request.Method + " -- " + request.RequestUri);
			IAsyncResult result = request.BeginGetResponse(new AsyncCallback(HttpRequestCallBack), null);
			// executeOnlyOnce is true. When the response completes first, the handle is signalled,
			// timedout is false and nothing happens.
			ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, new WaitOrTimerCallback(RequestTimeoutCallback), state, SYNCHRO_TIMEOUT, true);
		}

		protected void ProcessHttpRequestMultiPart(string urlLeaf, string method, object part1, byte[] part2, HttpRequestDelegate requestDelegate)
		{
			httpRequestDelegate = requestDelegate;

            if (Settings.Default.ModeDemo || Settings.Default.ModeUSB || Settings.Default.ModeStandalone)
			{
				httpRequestDelegate.Invoke(false);
				return;
			}

			HttpRequestProcessedCalled = false;
			RequestState state = new RequestState();

			request = (HttpWebRequest)WebRequest.Create(Config.PubDistribURL + "/api/1.7/" + urlLeaf);
			state.Request = request;
			request.Method = method;
			request.Accept = "application/json";

			string boundaryPattern = "---------------------------";
			// Dashes plus milliseconds since the Unix epoch, e.g.
			// "---------------------------1400000000000".
			string boundary = boundaryPattern + Math.Floor((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
			request.ContentType = "multipart/form-data; boundary=" + boundary;


			request.KeepAlive = true;
			request.Headers.Add("X-Requested-With", "XMLHttpRequest");
			request.Headers.Add("Authorization", databaseHelper.currentUserAuthorizationHeader);

			// Body layout: the JSON part "annotation", then the raw audio as part "file" (filename
			// "blob", audio/mpeg), then the footer "--boundary--".
			String header = "--" + boundary + "\r\n"
				 + "Content-Disposition: form-data; name=\"annotation\"\r\n" + "\r\n" + JsonConvert.SerializeObject(part1) + "\r\n"
				 + "--" + boundary + "\r\n"
				 + "Content-Disposition: form-data; name=\"file\"; filename=\"blob\"\r\n"
				 + "Content-Type: audio/mpeg" + "\r\n" + "\r\n";

			String footer = "\r\n--" + boundary + "--\r\n";

			byte[] headerData = Encoding.UTF8.GetBytes(header);
			byte[] footerData = Encoding.UTF8.GetBytes(footer);

			// Byte counts after UTF-8 encoding, e.g. header 300 + audio 10000 + footer 48 (40-char
			// boundary) = 10348.
			request.ContentLength = headerData.Length + part2.Length + footerData.Length;
			try
			{
				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(headerData, 0, headerData.Length);
					stream.Write(part2, 0, part2.Length);
					stream.Write(footerData, 0, footerData.Length);
					stream.Close();
				}
			}
			catch (Exception e)
			{
				if (!(e is WebException) && !(e is IOException))
				{
					throw;
				}
				Trace.WriteLine("Synchro worker - Exception raised while sending : " + e.Message);
				CallHttpRequestProcessed(false);
				return;
			}

			Trace.WriteLine("Synchro worker : " + request.Method + " -- " + request.RequestUri);
			IAsyncResult result = request.BeginGetResponse(new AsyncCallback(HttpRequestCallBack), null);
			ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, new WaitOrTimerCallback(RequestTimeoutCallback), state, SYNCHRO_TIMEOUT, true);
		}

		private void RequestTimeoutCallback(object state, bool timedout)
		{
			// Abort makes EndGetResponse throw in HttpRequestCallBack; the flag there stops a
			// second delegate call.
			if (timedout == true)
			{
				Trace.WriteLine("Synchro worker : Request timeout");
				RequestState state2 = (RequestState)state;

				if (state2 != null)
				if (state2.Request != null)
				{
					((RequestState)state).Request.Abort();
				}
				CallHttpRequestProcessed(false);
			}
		}

		private void CallHttpRequestProcessed(bool value)
		{
			bool alreadyCalled;
			lock (processedLock)
			{
				alreadyCalled = HttpRequestProcessedCalled;
				HttpRequestProcessedCalled = true;
			}
			if (alreadyCalled)
			{
				return;
			}
			httpRequestDelegate.Invoke(value);
		}

		private void HttpRequestCallBack(IAsyncResult result)
		{
			HttpWebResponse response = null;

			try
			{
				response = this.request.EndGetResponse(result) as HttpWebResponse;;

				using (Stream responseStream = response.GetResponseStream())
				{
					StreamReader responseReader = new StreamReader(responseStream);
					this.responseContent = responseReader.ReadToEnd();

					// responseContent is stored before the delegate runs, so the delegate can read
					// it.
					CallHttpRequestProcessed(true);
				}
			}
			catch (WebException ex)
			{
				Trace.WriteLine("Synchro worker : WebException raised : " + ex.Message);
				Trace.WriteLine(this.request.RequestUri);
				Trace.WriteLine(this.request.Method);
				if (ex.Status == WebExceptionStatus.ProtocolError) //if it's a ProtocolError, there should be a http status code in the response
				{
					response = (HttpWebResponse)ex.Response;
					Trace.WriteLine("Errorcode: " + (int)response.StatusCode); 
				}
				else
				{
					Trace.WriteLine("Error: " + ex.Status);
				}

				CallHttpRequestProcessed(false);
			}
			catch (Exception e)
			{
				Trace.WriteLine("Synchro worker - Exception raised : " + e.Message);
				Trace.WriteLine(this.request.RequestUri);
				Trace.WriteLine(this.request.Method);

				CallHttpRequestProcessed(false);
			}
			finally
			{
				// Closes the success response and the error response taken from a ProtocolError
				// alike.
				if (response != null)
				{
					response.Close();
				}
			}
		}
	}
}
