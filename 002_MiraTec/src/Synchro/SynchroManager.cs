/*
 * A process-wide single instance that keeps at most one running Synchronizer per book id.
 * StartSynchro registers the synchronizer before starting it, and the synchronizer removes itself
 * through EndSynchro when it finishes. databaseHelper must be set beforehand, since it is passed
 * to each new synchronizer.
 */
using System.Diagnostics;
using System.Collections.Generic;
using MiraTec.Model.VO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiraTec.Synchro
{
    public class SynchroManager
    {
        private static readonly SynchroManager instance = new SynchroManager();

        Dictionary<string, Synchronizer> synchronizers;
        public DatabaseHelper databaseHelper { get; set; }

        private SynchroManager()
        {
            synchronizers = new Dictionary<string, Synchronizer>();
        }

        public static SynchroManager Instance
        {
            get
            {
                return instance;
            }
        }

        public void StartSynchro(string bookId, SynchroCheckerDelegate checkerDelegate)
        {
            Trace.WriteLine("<== Synchro : Start ==>");


            Synchronizer synchronizer = null;
            if (synchronizers.TryGetValue(bookId, out synchronizer))
            {
                // Synchronization already running.
                Trace.WriteLine("<== Synchro : Already running ==>");
                // A second start for the same book does not start another run; the caller is told
                // a sync is needed, with no error.
                checkerDelegate(true, false);
                return;
            }
            else
            {
                synchronizer = new Synchronizer(bookId, checkerDelegate, databaseHelper, this);
                synchronizers.Add(bookId, synchronizer);
                synchronizer.StartSynchro();
            }
        }

		public void EndSynchro(string bookId)
        {
            Trace.WriteLine("<== Synchro : End ==>");
            synchronizers.Remove(bookId);
        }

        /// <summary>
        /// Does nothing if no run is registered for the book.
        /// </summary>
        public void CancelSynchro(string bookId)
        {
            Synchronizer synchronizer = null;
            if (synchronizers.TryGetValue(bookId, out synchronizer))
            {
                synchronizer.Cancel();
            }
        }
    }
}
