/*
 * Decides whether a book needs syncing by fetching the server's latest user-data timestamp for it
 * and comparing it with the local one, then reports (needToSynchronize, error) to the delegate.
 * Any difference counts, so a local date newer than the server's triggers a run just as an older
 * one does.
 */
using System;
using System.Diagnostics;
using MiraTec.Model.VO;
using Newtonsoft.Json;


namespace MiraTec.Synchro
{
    class SynchroChecker : SynchroWorker
    {
        private SynchroCheckerDelegate synchroCheckerDelegate;


        public SynchroChecker(string id, DatabaseHelper dbHelper, SynchroCheckerDelegate checkerDelegate)
            : base(id, dbHelper)
        {
            synchroCheckerDelegate = checkerDelegate;
        }

        public void Check()
        {
            ProcessHttpRequest("epubs/" + bookId + "/deep-updated-at", "GET", null, false, HttpRequestProcessed);
        }

        protected void HttpRequestProcessed(bool success)
        {
            if (cancelled || !success)
            {
                // Cancellation or a failed request never asks for a sync; error is set only when
                // the request failed.
                synchroCheckerDelegate(false, !success);
                return;
            }

            try
            {
                // The server returns the timestamp as a JSON string, and null or empty is read as
                // 0. Example: "1500" against a local 1400 gives (true, false); an empty string
                // against a local 0 gives (false, false).
                String receivedDateString = JsonConvert.DeserializeObject<String>(responseContent);
                Int64 receivedDate = 0;
                if ((receivedDateString != null) && (receivedDateString != ""))
                {
                    receivedDate = Convert.ToInt64(receivedDateString);
                }
                Trace.WriteLine("SynchroChecker - distant date : " + receivedDate);

                Int64 localDate = databaseHelper.GetLastUserDataTimestamp(databaseHelper.currentUser.username, bookId);
                Trace.WriteLine("SynchroChecker -   local date : " + localDate);
                if (receivedDate != localDate)
                {
                    synchroCheckerDelegate(true, false);
                }
                else
                {
                    synchroCheckerDelegate(false, false);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Synchro checker - HttpRequestProcessed exception :" + e.Message);
                // A parse or database failure reports that no sync is needed, with an error.
                synchroCheckerDelegate(false, true);
            }
        }
    }
}
