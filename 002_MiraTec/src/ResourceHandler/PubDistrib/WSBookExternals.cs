/*
 * Stores a non-null request body as the book's externals through setBookExternals and answers 200
 * whether or not a body was present.
 */
using Chromium;
using Chromium.Remote;
using Chromium.Event;
using MiraTec.Synchro;

using System;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookExternals : PubDistribResourceHandler
    {
        private DatabaseHelper dbHelper;
        private string bookId;

        public WSBookExternals(DatabaseHelper db, string bId)
        {
            dbHelper = db;
            bookId = bId;

            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
        }

        public void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e)
        {
            string postdata = ReadPostData(e.Request);

            if (postdata != null)
            {
                dbHelper.books.setBookExternals(bookId, postdata);
            }

            responseStatusCode = 200;
            responseStatusText = "OK";

            e.SetReturnValue(true);
            e.Callback.Continue();
        }
    }
}
