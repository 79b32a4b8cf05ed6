/*
 * Runs one book's sync as a chain of callbacks: the checker decides whether a sync is needed, then
 * annotations are synced, then slideshows, and each path ends in EndSynchro. EndSynchro sends a
 * reload message and then one status message to the JavaScript side. It also unregisters from
 * SynchroManager so the book can be synced again. Cancel sets a flag that is checked between
 * stages and forwards the cancel to whichever workers already exist.
 */
using System.Diagnostics;
using MiraTec.Model.VO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiraTec.Synchro
{
    public class Synchronizer
    {
        bool cancelled = false;
        string bookId;
        SynchroCheckerDelegate checkerDelegate;
        DatabaseHelper databaseHelper;
        SynchroManager synchroManager;

        SynchroChecker checker;
        AnnotationsSynchronizer annotationsSynchronizer;
        SlideshowsSynchronizer slideshowsSynchronizer;

        public Synchronizer(string id, SynchroCheckerDelegate checkDelegate, DatabaseHelper dbHelper, SynchroManager manager)
        {
            bookId = id;
            checkerDelegate = checkDelegate;
            databaseHelper = dbHelper;
            synchroManager = manager;
        }

        public void StartSynchro()
        {
            checker = new SynchroChecker(bookId, databaseHelper, SynchroCheckerCallBack);
            checker.Check();
        }

        private void EndSynchro(bool error)
        {
            JSData jsData = new JSData();
            jsData.type = "RELOAD_USER_DATA";
            JSHelper.executeJS(jsData);
            // In the reported status, cancellation takes precedence over error.
            if (cancelled)
            {
                jsData.type = "SYNCHRO_CANCELED";
            }
            else if (error)
            {
                jsData.type = "SYNCHRO_ERROR";
            }
            else
            {
                jsData.type = "SYNCHRO_SUCCESS";
            }
            JSHelper.executeJS(jsData);
            synchroManager.EndSynchro(bookId);
        }

        /// <summary>
        /// The flag is set before forwarding, so a callback arriving afterwards ends the run as
        /// cancelled.
        /// </summary>
        public void Cancel()
        {
            cancelled = true;
            if (checker != null)
            {
                checker.Cancel();
            }
            if (annotationsSynchronizer != null)
            {
                annotationsSynchronizer.Cancel();
            }
            if (slideshowsSynchronizer != null)
            {
                slideshowsSynchronizer.Cancel();
            }
        }

        private void SynchroCheckerCallBack(bool needToSynchronize, bool error)
        {
            Trace.WriteLine("Synchronizer - needToSynchronize : " + needToSynchronize);
            // The caller learns the check result before the run continues or ends.
            checkerDelegate(needToSynchronize, error);
            // When no sync is needed, the run ends as a success unless the check itself failed.
            if (!needToSynchronize || cancelled)
            {
                EndSynchro(error);
                return;
            }

            annotationsSynchronizer = new AnnotationsSynchronizer(bookId, databaseHelper, AnnotationsSynchroCallBack);
            annotationsSynchronizer.StartSynchro();
        }


        /// <summary>
        /// An annotation error stops the chain before slideshows are touched.
        /// </summary>
        private void AnnotationsSynchroCallBack(bool error)
        {
            if (cancelled || error)
            {
                EndSynchro(error);
                return;
            }

            slideshowsSynchronizer = new SlideshowsSynchronizer(bookId, databaseHelper, SlideshowsSynchroCallBack);
            slideshowsSynchronizer.StartSynchro();
        }

        /// <summary>
        /// Last stage: the slideshows result becomes the result of the whole run.
        /// </summary>
        private void SlideshowsSynchroCallBack(bool error)
        {
            EndSynchro(error);
        }
    }
}
