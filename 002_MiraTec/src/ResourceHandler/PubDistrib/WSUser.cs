/*
 * Handles a user login request by taking the credentials from the Basic Authorization header and
 * passing the request on through the base class. When the response arrives, a 200 saves the remote
 * user locally. A 401 is passed through unchanged. Any other status falls back to the locally
 * stored user. The chosen user becomes the JSON response and sets the header that DatabaseHelper
 * stores for later requests. After a successful remote login finishes loading, a one-shot timer
 * sorts the user's books and calls DownloadCounter to get or free rights.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Chromium;
using Chromium.Event;
using Newtonsoft.Json;
using MiraTec.Download;
using MiraTec.Model;
using MiraTec.Model.VO;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSUser : PubDistribResourceHandler
    {
        DatabaseHelper databaseHelper;
        string username;
        string cryptedPassword;
        bool distantAutentificationSuccess;
        string authorizationHeader;
        System.Timers.Timer timer;
        Users users;

        public WSUser(DatabaseHelper db)
        {
            databaseHelper = db;
            users = db.users;
            this.ProcessRequest += new CfxProcessRequestEventHandler(ProcessHTTPRequestHandler);
        }

        private void ProcessHTTPRequestHandler(object sender, CfxProcessRequestEventArgs e)
		{
			// The callback is kept so HttpRequestProcessed can resume the response later.
			callback = e.Callback;

			// Parse Authorization header
			foreach (var header in e.Request.GetHeaderMap())
			{
				if (header[0] == "Authorization")
				{
					authorizationHeader = header[1];
					// Remove(0, 6) drops the six-character "Basic " prefix before base64 decoding
					// and splitting at ':'. Only the user part is decrypted.
					var userpassword = Convert.FromBase64String(authorizationHeader.Remove(0, 6));
					string[] credentials = Encoding.UTF8.GetString(userpassword).Split(':');
					username = Crypto.DecrytCredidential(credentials[0]);
					cryptedPassword = credentials[1];
					// Only the first Authorization header is used. If none is found, the fields
					// keep their earlier values.
					break;
				}
			}

            ProcessHttpRequest(e.Request, true);

			// Returning true claims the request. Data flows only after callback.Continue.
			e.SetReturnValue(true);
        }

        protected override void HttpRequestProcessed()
        {
            if(responseStatusCode == 200) {
                readUser(users.saveUser(responseContent, cryptedPassword));
                distantAutentificationSuccess = true;
                Trace.WriteLine("WSUser : distant authentification ok !");
            } else if(responseStatusCode != 401) {
                readUser(users.loadUser(username, cryptedPassword));
                Trace.WriteLine("WSUser : distant authentification ko => read user in local database");
                // If readUser found a user, responseContent holds its JSON and the response is
                // reported as 200 OK.
                if(responseContent != null) {
                    responseStatusCode = 200;
                    responseStatusText = "OK";
                }
            }
            // Continue is reached on every branch, so the response is never left pending.
            callback.Continue();
        }

        public override void ResourceLoadComplete()
        {
			if (distantAutentificationSuccess)
			{
                // The handler stops the timer on its first tick, so it fires once, on a
                // thread-pool thread.
                timer = new System.Timers.Timer(500);
                timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);
                timer.Start();
            }
        }

        void readUser(UserVO user)
        {
			if (user != null)
			{
				responseContent = JsonConvert.SerializeObject(user);

				// The second part is the encrypted access token with its tag when a token exists,
				// otherwise the stored password as-is.
				string credentials = Crypto.EncrytCredential(user.username) + ":" + ((user.access_token != null) ? Crypto.EncrytCredential(Users.ACCESS_TOKEN_TAG + user.access_token) : user.password);
                databaseHelper.currentUserAuthorizationHeader = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
			}
        }

        void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            this.timer.Stop();
            //Handle free rights or get rights for following ressource request

            // divide user books in two lists : one with books to free rights and another with book to get rights
            List<BookVO> booksWithRights = new List<BookVO>();   
            List<BookVO> booksWithoutRights = new List<BookVO>();
            foreach (BookVO book in databaseHelper.currentUser.books)
            {
                // Associated but never-downloaded books go to one list, and downloaded but
                // no-longer-associated books go to the other. Books matching neither are skipped.
                if (book.download_date == null && book.userbook_is_associated == true)
                    booksWithoutRights.Add(book);
                if (book.download_date != null && book.userbook_is_associated == false)
                    booksWithRights.Add(book);
            }

            // Both counters use the header taken from the incoming request, not the one rebuilt in
            // readUser.
            DownloadCounter downloadCounter = new DownloadCounter(booksWithRights, null, databaseHelper);
            downloadCounter.CheckGetRights(authorizationHeader);

            DownloadCounter emptyDownloadCounter = new DownloadCounter(booksWithoutRights, null, databaseHelper);
            emptyDownloadCounter.FreeRights(authorizationHeader);
        }
    }
}
