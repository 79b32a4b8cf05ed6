using System;
using Chromium; 
using Chromium.Event;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookExternals : PubDistribResourceHandler {
        DatabaseHelper dbHelper;
        string bookId;

        public WSBookExternals(DatabaseHelper db, string bId) {
			dbHelper = db;
            bookId = bId;
            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);            
		}
		
        /// <summary>
        /// Handled locally without a remote call. It stores the body, if any, and answers 200 with
        /// a zero-length body.
        /// </summary>
        public void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e) {
            string content = ReadPostData(e.Request);
            if (content != null)
            { 
                dbHelper.books.setBookExternals(bookId, content);
			}
			
            responseStatusCode = 200;
            responseStatusText = "OK";

            e.SetReturnValue(true);
            e.Callback.Continue();
		}		
    } 
}
