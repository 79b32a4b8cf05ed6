/*
 * Serves the metadata list, kept raw on the app after the first successful server answer. When a
 * copy is stored, it is returned at once with 200. Otherwise the request is forwarded, and a JSON
 * answer is kept for later requests.
 */
using Chromium;
using Chromium.Event;
using MiraTec.Model;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSMetadatas: PubDistribResourceHandler
    {
        private App app;

        public WSMetadatas(DatabaseHelper db)
        {
            this.app = db.app;
            string storedMetadatas = app.Metadatas;

            if(storedMetadatas == null)
            {
                this.ProcessRequest += ProcessHTTPRequestHandler;
            }
            else
            {
                this.responseContent = storedMetadatas;
                this.responseStatusCode = 200;
                this.responseStatusText = "OK";
                this.ProcessRequest += ProcessRequestHandler;
            }
        }

        private void ProcessHTTPRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            // Set before forwarding because HttpRequestProcessed uses it and may run before
            // ProcessHttpRequest returns.
            this.callback = e.Callback;
            ProcessHttpRequest(e.Request);
            e.SetReturnValue(true);
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        protected override void HttpRequestProcessed()
        {
            // A failed, timed-out or non-JSON answer leaves responseContent null, so nothing is
            // cached and the browser gets the 404 default.
            if(this.responseContent != null)
            {
                this.app.Metadatas = this.responseContent;
            }

            this.callback.Continue();
        }
    }
}
