/*
 * Forwards the request through the base class's ProcessHttpRequest and keeps the browser callback.
 * HttpRequestProcessed resumes the browser once that request finishes, and until then the browser
 * waits for the response.
 */
using Chromium.Event;
using MiraTec.ResourceHandler;
using MiraTec.ResourceHandler.PubDistrib;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSDefault : PubDistribResourceHandler
    {
        public WSDefault()
        {
            ProcessRequest += ProcessHTTPRequestHandler;
        }

        private void ProcessHTTPRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            this.callback = e.Callback;
            this.ProcessHttpRequest(e.Request);
            e.SetReturnValue(true);
        }

        protected override void HttpRequestProcessed()
        {
            this.callback.Continue();
        }
    }
}
