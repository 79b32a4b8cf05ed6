using System;
using System.Collections.Generic;
using Chromium;
using Chromium.Event;
using Newtonsoft.Json;

namespace MiraTec.ResourceHandler.PubDistrib
{
    /// <summary>
    /// code defaults to 200 when the JSON omits it; only status is read.
    /// </summary>
    class DownloadCounterData
    {
        public Boolean status;
        public int code = 200;
    }

    class WSBookDownloadCounter : PubDistribResourceHandler
    {
        private DatabaseHelper dbHelper;

        public WSBookDownloadCounter(DatabaseHelper db) {
            dbHelper = db;
            ProcessRequest += new CfxProcessRequestEventHandler(ProcessHTTPRequestHandler);
        }

        private void ProcessHTTPRequestHandler(Object sender, CfxProcessRequestEventArgs e)  {
            // The callback is kept because the remote reply arrives asynchronously and
            // HttpRequestProcessed continues the request later.
            callback = e.Callback;
            e.SetReturnValue(true);
            ProcessHttpRequest(e.Request);
        }

        override protected void HttpRequestProcessed() {
            if (responseContent != null) {
                // The response is a JSON object whose keys are passed to setBookAssociated; only
                // entries with status true are marked.
                var deserializedDownloadCounter = JsonConvert.DeserializeObject<Dictionary<string, DownloadCounterData>>(responseContent);
                foreach (var downloadCount in deserializedDownloadCounter){
                    if (downloadCount.Value.status) {
                        dbHelper.usersBooks.setBookAssociated(downloadCount.Key, true);
                    }
                }
            }
            // Reached even with no content, such as after a timeout or in USB or standalone mode.
            callback.Continue();
        } 
    }   
}
