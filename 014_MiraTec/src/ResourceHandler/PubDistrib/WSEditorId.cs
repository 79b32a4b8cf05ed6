/*
 * Supplies the editor id. It serves the value stored on App when known, and otherwise fetches it
 * through the base class's HTTP request. With a stored id, the constructor prepares the JSON body,
 * sets 200 and installs the crypto key right away. Without one, the request is forwarded, and
 * HttpRequestProcessed parses the reply, stores it on App, sets the key and resumes the browser.
 */
using Chromium.Event;
using MiraTec.Model;
using MiraTec.Synchro;
using Newtonsoft.Json;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSEditorId : PubDistribResourceHandler
    {
        private App app;

        public WSEditorId(DatabaseHelper db)
        {
            app = db.app;
            string editorId = app.EditorId;
            if (editorId == null)
            {
                ProcessRequest += ProcessHTTPRequestHandler;
            }
            else
            {
                // Serialized as a JSON string, so abc becomes "abc", the same format
                // HttpRequestProcessed parses back.
                responseContent = JsonConvert.SerializeObject(editorId);
                Crypto.setEditorKey(editorId);
                responseStatusCode = 200;
                responseStatusText = "OK";
                ProcessRequest += ProcessRequestHandler;
            }
        }

        private void ProcessHTTPRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            this.callback = e.Callback;
            this.ProcessHttpRequest(e.Request);
            e.SetReturnValue(true);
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
                // A body that is not a JSON string is not stored, and Continue is still reached.
                try
                {
                    string editorId = JsonConvert.DeserializeObject<string>(responseContent);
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
