/*
 * Fetches a book's remote update timestamp and compares it with the locally stored one for the
 * current user, reporting through the delegate given at construction. Check starts the GET
 * request; HttpRequestProcessed receives its completion and calls the delegate with two flags:
 * whether the timestamps differ, and whether an error occurred.
 */
using Newtonsoft.Json;
using System;

namespace MiraTec.Synchro
{
    class SynchroChecker : SynchroWorker
    {
        SynchroCheckerDelegate synchroCheckerDelegate;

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
            // A cancelled run with a successful request reports no difference and no error, while
            // a failed request reports an error.
            if (cancelled || !success)
            {
                synchroCheckerDelegate(false, !success);
                return;
            }

            try
            {
                // Recupération de la date de dernière synchro
                string dateStr = JsonConvert.DeserializeObject<string>(responseContent);
                // A null or empty reply leaves 0, which matches only a local timestamp of 0.
                long distantTimestamp = 0L;
                if (dateStr != null && dateStr != "")
                {
                    distantTimestamp = System.Convert.ToInt64(dateStr);
                }
                System.Diagnostics.Trace.WriteLine("SynchroChecker - distant date : " + distantTimestamp);

                long localTimestamp = databaseHelper.GetLastUserDataTimestamp(databaseHelper.currentUser.username, bookId);
                System.Diagnostics.Trace.WriteLine("SynchroChecker -   local date : " + localTimestamp);

                // Any mismatch, older or newer, reports a difference.
                if (distantTimestamp != localTimestamp)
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
                // Non-numeric text or a reply that is not a JSON string ends up here and is
                // reported as an error.
                System.Diagnostics.Trace.WriteLine("Synchro checker - HttpRequestProcessed exception :" + e.Message);
                synchroCheckerDelegate(false, true);
            }
        }
    }
}
