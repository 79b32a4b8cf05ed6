/*
 * Answers every request with an empty 200 OK and does no other work.
 */
using Chromium;
using Chromium.Event;
namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSNone : PubDistribResourceHandler
    {
        public WSNone()
        {
            this.ProcessRequest += ProcessHTTPRequestHandler;
        }

        private void ProcessHTTPRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            this.responseStatusCode = 200;
            this.responseStatusText = "OK";

            e.SetReturnValue(true);
            e.Callback.Continue();
        }
    }
}
