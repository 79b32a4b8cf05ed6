/*
 * Reads and stores the page where this book was last opened. GET returns the stored value as the
 * body with 200 when one exists. PUT stores the raw request body for the book and answers 204.
 * Other verbs still complete the request without touching the status.
 */
using Chromium.Event;
using MiraTec.ResourceHandler.Epub;
using Newtonsoft.Json.Linq;
using System;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookLastOpenPage : PubDistribResourceHandler
    {
        private DatabaseHelper dbHelper;
        private string bookId;

        public WSBookLastOpenPage(DatabaseHelper db, string bId)
        {
            dbHelper = db;
            bookId = bId;
            ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            if (e.Request.Method == "GET")
            {
                responseContent = dbHelper.usersBooks.GetLastOpenPage(bookId);

                if (responseContent != null)
                {
                    responseStatusCode = 200;
                    responseStatusText = "OK";
                }
            }
            else if (e.Request.Method == "PUT")
            {
                String postData = ReadPostData(e.Request);
                // With no body to read, nothing is written and the 204 is not set.
                if (postData != null)
                {
                    dbHelper.usersBooks.setLastOpenPage(postData, bookId);
                    responseStatusCode = 204;
                    responseStatusText = "No Content";                       
                }
            }

            e.SetReturnValue(true);
            e.Callback.Continue();
        }

    }
}
