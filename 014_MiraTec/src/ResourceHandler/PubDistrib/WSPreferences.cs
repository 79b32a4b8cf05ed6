/*
 * Reads and writes user preferences through the Preferences model. GET returns loadPreferences as
 * a 200 body. POST passes the raw body to savePreference and answers 204. Other verbs, or a POST
 * with no body, complete without setting a status.
 */
using Chromium.Event;
using MiraTec.Model;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSPreferences : PubDistribResourceHandler
    {
        private Preferences preferences;

        public WSPreferences(DatabaseHelper db)
        {
            preferences = db.preferences;
            ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            if (e.Request.Method == "GET")
            {
                responseContent = preferences.loadPreferences();
                responseStatusCode = 200;
                responseStatusText = "OK";
            }
            else if (e.Request.Method == "POST")
            {
                string postData = ReadPostData(e.Request);
                if (postData != null)
                {
                    preferences.savePreference(postData);
                    responseStatusCode = 204;
                    responseStatusText = "No Content";
                }
            }

            e.SetReturnValue(true);
            e.Callback.Continue();
        }

    }
}
