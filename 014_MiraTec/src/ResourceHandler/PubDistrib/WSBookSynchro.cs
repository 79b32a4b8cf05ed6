/*
 * Starts or cancels synchronization of one book. For GET it keeps the browser request open until
 * the synchronization check reports back. Outside demo, USB and standalone modes, GET stores the
 * callback, sets 200 and returns without continuing. SynchroCheckerCallBack later writes "true" or
 * "false" as the body and resumes the request. DELETE cancels with 204, and in the other modes the
 * request completes at once.
 */
using Chromium.Event;
using MiraTec.Properties;
using MiraTec.Synchro;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookSynchro : PubDistribResourceHandler
    {
        private DatabaseHelper dbHelper;
        private string bookId;

        public WSBookSynchro(DatabaseHelper db, string bId) {
            dbHelper = db;
            bookId = bId;
            ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            // Set before the early return, so the request counts as handled while the GET waits.
            e.SetReturnValue(true);
            if (!Settings.Default.ModeDemo && !Settings.Default.ModeUSB && !Settings.Default.ModeStandalone)
            {
                if (e.Request.Method == "GET")
                {
                    callback = e.Callback;
                    responseStatusCode = 200;
                    responseStatusText = "OK";
                    SynchroManager.Instance.StartSynchro(bookId, SynchroCheckerCallBack);
                    return;
                }
                else if (e.Request.Method == "DELETE")
                {
                    responseStatusCode = 204;
                    responseStatusText = "No Content";
                    SynchroManager.Instance.CancelSynchro(bookId);
                }
            }

            e.Callback.Continue();
        }

        private void SynchroCheckerCallBack(bool needToSynchronize, bool error)
        {
            // An error forces "false" whatever needToSynchronize says.
            responseContent = needToSynchronize ? "true" : "false";
            if (error) {
                responseContent = "false";
            }
            callback.Continue();
        }

    }
}
