/*
 * Starts or cancels synchronization of one book. A GET keeps the CEF callback and returns without
 * continuing; SynchroCheckerCallBack later sets the body to "true" or "false" and continues the
 * request. A DELETE cancels with 204. In demo, USB or standalone mode nothing is done, and the
 * request continues at once with the base default status.
 */
using Chromium;
using Chromium.Remote;
using Chromium.Event;
using MiraTec.Synchro;

using System;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookSynchro : PubDistribResourceHandler
    {
        private DatabaseHelper dbHelper;
        private string bookId;

        public WSBookSynchro(DatabaseHelper db, string bId)
        {
            dbHelper = db;
            bookId = bId;

            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
        }

        private void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e)
        {
            // The return value is set first because the GET branch returns early and never reaches
            // it otherwise.
            e.SetReturnValue(true);

            if (!Properties.Settings.Default.ModeDemo && !Properties.Settings.Default.ModeUSB && !Properties.Settings.Default.ModeStandalone)
            {
                if (e.Request.Method == "GET")
                {
                    // Stored so SynchroCheckerCallBack can continue the request once the check
                    // completes.
                    callback = e.Callback;

                    responseStatusCode = 200;
                    responseStatusText = "OK";

                    SynchroManager.Instance.StartSynchro(bookId, SynchroCheckerCallBack);
                    // Returning skips e.Callback.Continue; the request stays pending until the
                    // callback runs.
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

        /// <summary>
        /// The body is "true" only when synchronization is needed and no error occurred; an error
        /// always yields "false".
        /// </summary>
        private void SynchroCheckerCallBack(bool needToSynchronize, bool error)
        {
            // Note: ambigous boolean ? 'true' : 'false'
            // the cast to string is used to force correct cast to string
            responseContent = needToSynchronize ? "true" : "false";

            if (error) {
                responseContent = "false";
            }

            callback.Continue();
        }
    }
}
