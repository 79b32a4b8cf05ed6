/*
 * Supplies the editor id and sets the Crypto editor key from it. A stored id is returned at once
 * as a JSON string with 200. Without one, the request is forwarded to the remote server. A string
 * answer is then stored on the app and used for the key, so later requests are answered locally.
 */
using Chromium;
using Chromium.Event;
using MiraTec.Model;
using Newtonsoft.Json;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSEditorId : PubDistribResourceHandler
    {
        private App app;
        public WSEditorId(DatabaseHelper db)
        {
            this.app = db.app;
            string storedEditorId = this.app.EditorId;
    
            if(storedEditorId == null)
            {
                this.ProcessRequest += ProcessHTTPRequestHandler;
            }
            else
            {   
                // Serializing the raw string quotes it, so abc becomes "abc", the same form the
                // server's answer is parsed from.
                this.responseContent = JsonConvert.SerializeObject(storedEditorId);
                Crypto.setEditorKey(storedEditorId);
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
            // Null after a non-JSON reply, an error, a timeout or in USB or standalone mode.
            // Nothing is stored then, and the next request asks the server again.
            if (this.responseContent != null)
            {
                // The server body is a JSON string. A body that is not a string is not stored,
                // and Continue is still reached.
                try
                {
                    string editorId = JsonConvert.DeserializeObject<string>(this.responseContent);
				    app.EditorId = editorId;
				    Crypto.setEditorKey(editorId);
                }
                catch (JsonException)
                {
                }
            }

            this.callback.Continue();
        }
    }
}
