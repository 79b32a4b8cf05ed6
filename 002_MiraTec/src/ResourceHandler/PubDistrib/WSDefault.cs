/*
 * Forwards any request that has no local handler to the remote server, and resumes the browser
 * request when the answer, an error or the timeout arrives.
 */
using System;
using Chromium;
using Chromium.Event;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSDefault : PubDistribResourceHandler
    {
        public WSDefault()
        {
            this.ProcessRequest += ProcessHTTPRequestHandler;
        }

        private void ProcessHTTPRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            // Stored before forwarding, since HttpRequestProcessed may run during
            // ProcessHttpRequest itself.
            this.callback = e.Callback;
            try
            {
                ProcessHttpRequest(e.Request);
            }
            catch(System.Exception) { HttpRequestProcessed(); }
            e.SetReturnValue(true);
        }

        protected override void HttpRequestProcessed()
        {
            this.callback.Continue();
        }
    }
}
