/*
 * Reads or stores the last open page of one book for the current user, answering directly from the
 * local database.
 */
using Chromium;
using Chromium.Event;
using Newtonsoft.Json;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookLastOpenPage : PubDistribResourceHandler
    {
        private DatabaseHelper dbHelper;
        private string bookId;
        
        public WSBookLastOpenPage(DatabaseHelper db, string bId)
        {
            this.dbHelper = db;
            this.bookId = bId;

            this.ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            if (e.Request.Method == "GET")
            {
                this.responseContent = dbHelper.usersBooks.GetLastOpenPage(this.bookId);
                // A book with no stored page keeps the 404 default.
                if(this.responseContent != null)
                {
                    this.responseStatusCode = 200;
                    this.responseStatusText = "OK";
                }
            }
            else if (e.Request.Method == "PUT")
            {
                string postData = ReadPostData(e.Request);
                // A PUT without a body stores nothing and answers 404. Any method other than GET
                // or PUT also answers 404.
                if (postData != null)
                {
                    dbHelper.usersBooks.setLastOpenPage(postData, bookId);
                    this.responseStatusCode = 204;
                    this.responseStatusText = "No Content";
                }
            }
            e.SetReturnValue(true);
            e.Callback.Continue();
        }
    }
}
