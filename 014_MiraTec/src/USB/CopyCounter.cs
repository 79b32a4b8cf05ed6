using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

using System.Windows.Forms;
using Newtonsoft.Json;
using MiraTec.Locale;

using MiraTec.Model.VO;

namespace MiraTec.USB
{
    /// <summary>
    /// Asks the server to take (counter 1) or give back (counter -1) one USB copy right for the
    /// book, and reports the outcome through the delegate. Every failure path reports false.
    /// </summary>
    public class CopyCounter
    {
        BookVO book;
        DatabaseHelper databaseHelper;
        CopyCounterDelegate copyCounterDelegate;
        CopyCounterRequestData requestData;
        HttpWebRequest request;

        public CopyCounter(BookVO b, DatabaseHelper dbHelper, CopyCounterDelegate copyDelegate)
        {
            book = b;
	        databaseHelper = dbHelper;
	        requestData = new CopyCounterRequestData();
            copyCounterDelegate = copyDelegate;
        }

        public void CheckGetRights()
        {
            // A refusal of this request is treated by the callback as the copy limit being
            // reached.
            requestData.counter = 1;
	        SendRequest();
        }

        public void FreeRights()
        {
            // A refusal of this request is still reported to the delegate as success.
            requestData.counter = -1;
	        SendRequest();
        }

        void SendRequest()
        {

	        try 
	        {

                requestData.books.Add(book.id);
		        request = (HttpWebRequest)WebRequest.Create(Config.PubDistribURL + "/api/1.7/user/books/copy-usb-counter");

		        request.Method = "PUT";
		        request.Accept = "application/json";
                request.ContentType = "application/json";
		        request.KeepAlive=true;
		        request.Headers.Add("X-Requested-With","XMLHttpRequest");
                request.Headers.Add("Authorization", databaseHelper.currentUserAuthorizationHeader);
                
		        string requestJson = JsonConvert.SerializeObject(requestData);
		        byte[] requestBytes = System.Text.Encoding.UTF8.GetBytes(requestJson);

		        // The length must be the UTF-8 byte count and not the string length, because one
		        // character can take several bytes.
		        request.ContentLength = requestBytes.Length;

		        using (Stream dataStream = request.GetRequestStream())
		        {
			        dataStream.Write(requestBytes, 0, requestBytes.Length);
			        dataStream.Close();
		        }

		        // The callback runs on a thread-pool thread, so the delegate is called there and
		        // not on the UI thread.
		        request.BeginGetResponse(new AsyncCallback(this.HttpRequestCallBack), null);	


	        }
	        catch (Exception e)
	        {
		        ShowError();
		        Trace.WriteLine("Exception raised!");
		        Trace.WriteLine("Source : " + e.Source);
		        Trace.WriteLine("Message : " + e.Message);
            }
        }


        /// <summary>
        /// Only the first entry of the response dictionary is used, since every branch breaks after
        /// one delegate call. An empty dictionary never calls the delegate. A JSON null makes the
        /// loop throw, which ends in ShowError.
        /// </summary>
        void HttpRequestCallBack(IAsyncResult result)
        {
	        HttpWebResponse response = null;
	        try 
	        {
		        response = request.EndGetResponse(result) as HttpWebResponse;

		        // Get the stream containing content returned by the server.
		        using(Stream dataStream = response.GetResponseStream())
		        {
			        // Open the stream using a StreamReader for easy access.
			        StreamReader reader = new StreamReader(dataStream);

			        // Read the content.
			        string responseJson = reader.ReadToEnd();
        			
                    Dictionary<string, CopyCounterResponseData> responses = JsonConvert.DeserializeObject<Dictionary<string, CopyCounterResponseData>>(responseJson);
                    foreach (KeyValuePair<string, CopyCounterResponseData> entry in responses)
                    {
				        if(!entry.Value.status)
				        {
					        if(requestData.counter == 1)
                            {
						        MessageBox.Show(Resource.usb_copy_counter_limit, Resource.usb_copy_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                copyCounterDelegate(false);
						        break;
                            }
					        copyCounterDelegate(true);
					        break;
				        }
				        copyCounterDelegate(true);
				        break;	        	        
			        }

		        }
	        }

	        catch (WebException wex)
	        {
		        ShowError();
		        Trace.WriteLine("WebException raised!");
		        Trace.WriteLine(wex.Message);
		        // Only protocol errors carry a response with a status code. Other failures, such
		        // as timeouts, leave Response null.
		        if (wex.Status == WebExceptionStatus.ProtocolError)
		        {
			        response = (HttpWebResponse)wex.Response;
			        Trace.WriteLine("Errorcode: " + (int)response.StatusCode);
		        }
		        else
		        {
			        Trace.WriteLine("Error: " + wex.Status);
		        }

	        }
	        catch (Exception e)
	        {
		        ShowError();
		        Trace.WriteLine("Exception raised!");
		        Trace.WriteLine("Source : " + e.Source);
		        Trace.WriteLine("Message : " + e.Message);
            }
	        finally
	        {
                // Null when EndGetResponse threw without a protocol response.
                if (response != null)
                    response.Close();
	        }
        }

        /// <summary>
        /// MessageBox.Show blocks, so the delegate receives false only after the user dismisses the
        /// box.
        /// </summary>
        void ShowError()
        {
	        MessageBox.Show(Resource.usb_copy_counter_error, Resource.error, MessageBoxButtons.OK, MessageBoxIcon.Error);
	        copyCounterDelegate(false);
        }
    }
}
