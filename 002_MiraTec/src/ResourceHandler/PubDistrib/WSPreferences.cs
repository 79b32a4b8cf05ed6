/*
 * Reads and saves the user's preferences in the local database: a GET returns the loaded
 * preferences with 200, and a POST with a body saves that body and answers 204.
 */
using Chromium;
using Chromium.Event;
using MiraTec.Model;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSPreferences : PubDistribResourceHandler
    {
        private Preferences preferences;

        public WSPreferences(DatabaseHelper db)
        {
            this.preferences = db.preferences;
            this.ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            if(e.Request.Method == "GET")
            {
                this.responseContent = preferences.loadPreferences();
                this.responseStatusCode = 200;
                this.responseStatusText = "OK";
            }
            else if(e.Request.Method == "POST")
            {
                string postData = ReadPostData(e.Request);
                // A POST without a body, or any other method, saves nothing and answers with the
                // 404 default.
                if (postData != null)
                {
                    preferences.savePreference(postData);
                    this.responseStatusCode = 204;
                    this.responseStatusText = "No Content";
                }
            }

            e.SetReturnValue(true);
            e.Callback.Continue();
        }
    }
}
