using MiraTec;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace MiraTec.Download
{
	/// <summary>
	/// Asks the publishing server to take (counter 1) or give back (counter -1) one download right
	/// per listed book, then updates each book's association flag and the database from the reply.
	/// </summary>
	public class DownloadCounter
	{
		public List<Model.VO.BookVO> books;
		private DownloadManager downloadManager;
		private DatabaseHelper databaseHelper;

		private string authorizationHeader;

		private DownloadCounterRequestData requestData;

		private HttpWebRequest request;

		public bool canceled = false;

		public DownloadCounter(List<Model.VO.BookVO> b, DownloadManager dlManager, DatabaseHelper dbHelper)
		{
			this.books = b;
			this.downloadManager = dlManager;
			this.databaseHelper = dbHelper;

			this.requestData = new DownloadCounterRequestData();
		}

		public void CheckGetRights(string authHeader)
		{
			this.requestData.counter = 1;
			SendRequest(authHeader);
		}

		public void FreeRights(string authHeader)
		{
			this.requestData.counter = -1;
			SendRequest(authHeader);
		}

		private void SendRequest(string authHeader)
		{
			authorizationHeader = authHeader;

			// With no books, nothing is sent, and neither the callback nor Error runs.
			if (books.Count == 0)
			{
				return;
			}

			// Ids are replaced, so a second call on the same instance sends each id once.
			this.requestData.books.Clear();
			foreach (Model.VO.BookVO b in books)
			{
				this.requestData.books.Add(b.id);
			}

			{
				try
				{

					this.request = WebRequest.Create(Config.PubDistribURL + "/api/1.7/user/books/download-counter") as HttpWebRequest;
					this.request.Method = WebRequestMethods.Http.Put;
					this.request.Accept = "application/json";
					this.request.ContentType = "application/json";
					this.request.KeepAlive = true;
					this.request.Headers.Add("X-Requested-With", "XMLHttpRequest");
					this.request.Headers.Add("Authorization", authorizationHeader);

					string postData = JsonConvert.SerializeObject(this.requestData);

					var data = Encoding.UTF8.GetBytes(postData);

					// ContentLength has to be set before GetRequestStream opens the body.
					this.request.ContentLength = data.Length;

					var requestStream = request.GetRequestStream();
					requestStream.Write(data, 0, data.Length);
					requestStream.Close();

					// The callback runs on a worker thread, not the UI thread, and reads
					// this.request and requestData as they are then.
					request.BeginGetResponse(new AsyncCallback(HttpRequestCallBack), null);
				}
				catch (Exception ex)
				{
					Trace.WriteLine("DownloadCounter exception : " + ex.Message);
					Error();
				}
			}
		}

		private void HttpRequestCallBack(IAsyncResult result)
		{
			HttpWebResponse response = null;

			try
			{
				response = this.request.EndGetResponse(result) as HttpWebResponse;

				using (Stream stream = response.GetResponseStream())
				{
					var sr = new StreamReader(stream);
					var responseBody = sr.ReadToEnd();

					// The reply maps each book id to a status; ids not in books are skipped by the
					// Find below.
					var responseData = JsonConvert.DeserializeObject<Dictionary<string, DownloadCounterResponseData>>(responseBody);

					foreach (var entry in responseData)
					{
						if (entry.Value.status)
						{
							var book = this.books.Find(x => x.id.Equals(entry.Key));
							if (book != null)
							{
								// The counter's sign tells whether this reply answers a release or
								// a take.
								if (this.requestData.counter == -1)
								{
									book.userbook_is_associated = false;
									this.databaseHelper.usersBooks.setBookAssociated(book.id, false);
								}
								else
								{
									book.userbook_is_associated = true;
									this.databaseHelper.usersBooks.setBookAssociated(book.id, true);

									if (this.downloadManager != null)
									{
										// Dropped from the manager first, so a later deleteBook no
										// longer flags this counter.
										this.downloadManager.downloadCounters.Remove(this);

										// Set by deleteBook while the request was in flight; the
										// right just granted is handed back. FreeRights reuses
										// this instance with counter -1, so its reply takes the
										// release branch.
										if (canceled)
										{
											FreeRights(authorizationHeader);
										}
										else
										{
											downloadManager.startBookDownload(book);
										}
											
									}
									else
									{
										// Without a manager this was a standalone check, so the
										// page is told directly.
										JSHelper.executeJS( new JSData { type = "BOOK_ASSOCIATED", detail = { bookId = book.id, isAssociated = true } } );
									}
								}
							}
						}
						else
						{
							// A refused entry reports only its own book as failed with "Limited".
							Trace.WriteLine("DownloadCounter error : Limited");
							var refused = this.books.Find(x => x.id.Equals(entry.Key));
							if (refused != null && this.downloadManager != null)
							{
								this.downloadManager.downloadCounters.Remove(this);
								JSHelper.executeJS( new JSData { type = "DOWNLOAD_FAILED", detail = { bookId = refused.id, error = "Limited" } });
							}
						}
					}
				}
			}
			catch (WebException webException)
			{
				Trace.WriteLine("WebException raised!");
				Trace.WriteLine(webException.Message);
				if (webException.Status == WebExceptionStatus.ProtocolError)
				{
					// ProtocolError means the server answered with an error status; that response
					// is closed in finally.
					response = webException.Response as HttpWebResponse;
					Trace.WriteLine("Errorcode: " + (int)response.StatusCode);
				}
				else
					Trace.WriteLine("Error: " +  webException.Status);

				Error();
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception raised!");
				Trace.WriteLine("Source : " + e.Source);
				Trace.WriteLine("Message : " + e.Message);

				Error();
			}
			finally
			{
				if (response != null)
				{
					response.Close();
				}
			}
		}

		/// <summary>
		/// The page hears about failures only when a manager owns this counter; release requests
		/// made with a null manager are only traced.
		/// </summary>
		private void Error(string detailError = "Error")
		{
			Trace.WriteLine("DownloadCounter error : " + detailError);

			if (this.downloadManager != null)
			{
				this.downloadManager.downloadCounters.Remove(this);

				foreach (Model.VO.BookVO b in books)
				{
					JSHelper.executeJS( new JSData { type = "DOWNLOAD_FAILED", detail = { bookId = b.id, error = detailError } });
				}
			}
		}
	}
}
