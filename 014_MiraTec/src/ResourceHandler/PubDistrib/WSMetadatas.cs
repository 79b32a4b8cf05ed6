/*
 * Serves metadata JSON. It uses the copy stored on App when present and otherwise the remote
 * request made by the base class. On a hit, the body and 200 are set in the constructor and the
 * handler only completes the request. On a miss, the request is forwarded, and
 * HttpRequestProcessed stores any non-null reply on App before resuming the browser.
 */
using Chromium.Event;
using MiraTec.Model;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSMetadatas : PubDistribResourceHandler
    {
        private App app;

        public WSMetadatas(DatabaseHelper db)
        {
            app = db.app;
            string metadatas = app.Metadatas;
            if (metadatas == null)
            {
                ProcessRequest += ProcessHTTPRequestHandler;
            }
            else
            {
                responseContent = metadatas;
                responseStatusCode = 200;
                responseStatusText = "OK";
                ProcessRequest += ProcessRequestHandler;
            }
        }

        private void ProcessHTTPRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            this.ProcessHttpRequest(e.Request);
            e.SetReturnValue(true);
            this.callback = e.Callback;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        protected override void HttpRequestProcessed()
        {
            if (responseContent != null)
            {
                // The reply is stored as received, so later instances serve it from the
                // constructor without a request.
                app.Metadatas = responseContent;
            }
            this.callback.Continue();
        }
    }
}
