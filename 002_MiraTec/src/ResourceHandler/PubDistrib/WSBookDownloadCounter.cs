/*
 * Completes a request asynchronously through the base class's ProcessHttpRequest. When
 * HttpRequestProcessed is called, the JSON response is read as a map of book id to
 * DownloadCounterData. Each book with a true status is marked associated for the user before the
 * stored CEF callback is continued.
 */
using System;
using System.Collections.Generic;
using Chromium;
using Chromium.Event;
using Newtonsoft.Json;

namespace MiraTec.ResourceHandler.PubDistrib
{
    /// <summary>
    /// Shape of one value in the response map; only status is read here.
    /// </summary>
    class DownloadCounterData
    {
        public bool status;
        public int code = 200;
    }

    class WSBookDownloadCounter : PubDistribResourceHandler
    {
        private DatabaseHelper dbHelper;

        public WSBookDownloadCounter(DatabaseHelper db)
        {
            dbHelper = db;

            ProcessRequest += new CfxProcessRequestEventHandler(ProcessHTTPRequestHandler);
        }

        void ProcessHTTPRequestHandler(Object sender, CfxProcessRequestEventArgs e)
        {
            // The callback is kept because the request is only continued from
            // HttpRequestProcessed, after the HTTP exchange.
            callback = e.Callback;
            e.SetReturnValue(true);

            ProcessHttpRequest(e.Request, false);
        }

        protected override void HttpRequestProcessed()
        {
            if (responseContent != null)
            {
                Dictionary<string, DownloadCounterData> dictionnary = JsonConvert.DeserializeObject<Dictionary<string, DownloadCounterData>>(responseContent);

                foreach (KeyValuePair<string, DownloadCounterData> entry in dictionnary)
                {
                    if (entry.Value.status)
                    {
                        dbHelper.usersBooks.setBookAssociated(entry.Key, true);
                    }
                }
            }

            // Continue runs even without a response body, so CEF is never left waiting.
            callback.Continue();
        }

    }
}
