/*
 * Starts a book download or deletion for the current user without making the browser wait for it.
 * The request is answered at once with an empty 200. The method and the Authorization header are
 * kept for a one-shot timer, which about 100 ms later, on a timer thread, passes them to the
 * download manager.
 */
using System;
using MiraTec.Model;
using MiraTec.Download;
using Chromium;
using Chromium.Event;
using Timer = System.Timers.Timer;
using System.Timers;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookDownload : PubDistribResourceHandler
    {
        private DatabaseHelper dbHelper;
        private string bookId;
        private string method;
        private string authorizationHeader;
        private Timer timer;

        public WSBookDownload(DatabaseHelper db, string bId)
        {
            this.dbHelper = db;
            this.bookId = bId;
            // Preset because this handler never fills responseContent, so the body stays empty.
            this.responseStatusCode = 200;
            this.responseStatusText = "OK";

            this.ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            method = e.Request.Method;
            authorizationHeader = "";
            foreach (string[] header in e.Request.GetHeaderMap())
            {
                if (header[0] == "Authorization")
                {
                    authorizationHeader = header[1];
                    break;
                }
            }

            e.SetReturnValue(true);
            e.Callback.Continue();

            timer = new Timer(100);
            timer.Elapsed += OnTimedEvent;
            timer.Start();
        }

        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // System.Timers.Timer repeats by default; stopping it here makes the work run only
            // once. GET and PUT download, DELETE deletes, and any other method does nothing.
            timer.Stop();
            if (method == "GET" || method == "PUT")
            {
                DownloadManager.Instance.downloadBook(dbHelper.currentUser.getBook(bookId), authorizationHeader);
            }
            else if (method == "DELETE")
            {
                DownloadManager.Instance.deleteBook(dbHelper.currentUser.getBook(bookId), authorizationHeader);
            }
        }
    }
}
