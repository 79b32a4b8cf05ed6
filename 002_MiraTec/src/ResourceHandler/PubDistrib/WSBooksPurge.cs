/*
 * Lists and deletes purgeable books. GET returns PurgeableBooks serialized as JSON. POST takes a
 * JSON array of book ids and answers 204 at once. When the list is not empty, a timer 100 ms later
 * loads those books and deletes each through an EpubDownloader on a thread-pool thread.
 */
using Chromium;
using Chromium.Event;

using System;
using System.Collections.Generic;
using System.Timers;
using MiraTec.Model.VO;
using Newtonsoft.Json;
using MiraTec.Download;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBooksPurge : PubDistribResourceHandler
    {
        private DatabaseHelper dbHelper;

        private List<string> bookIdsToPurge;
        private System.Timers.Timer timer;

        public WSBooksPurge(DatabaseHelper db)
        {
            dbHelper = db;

            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
        }

        void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e)
        {
            if (e.Request.Method == "GET")
            {
                responseContent = JsonConvert.SerializeObject(dbHelper.books.PurgeableBooks());

                if (responseContent != null)
                {
                    responseStatusCode = 200;
                    responseStatusText = "OK";
                }
            }
            else if (e.Request.Method == "POST")
            {
                string postdata = ReadPostData(e.Request);

                if (postdata != null)
                {
                    // Expects a JSON array of id strings, such as ["b1","b2"].
                    bookIdsToPurge = JsonConvert.DeserializeObject<System.Collections.Generic.List<string>>(postdata);

                    responseStatusCode = 204;
                    responseStatusText = "No Content";

                    // An empty list answers 204 without starting the timer.
                    if (bookIdsToPurge.Count > 0)
                    {
                        timer = new System.Timers.Timer(100);
                        timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
                        timer.Start();
                    }
                }
            }

            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Stopping on the first tick makes this repeating timer fire only once.
            timer.Stop();

            List<BookVO> bookToPurge = new List<BookVO>();

            foreach (string id in bookIdsToPurge)
            {
                // Only the id is set; loadBooks is given these objects before any deletion.
                BookVO newBook = new BookVO();
                newBook.id = id;
                bookToPurge.Add(newBook);
            }

            dbHelper.books.loadBooks(bookToPurge);

            foreach (BookVO book in bookToPurge)
            {
                // Each book is deleted through its own downloader bound to the shared
                // DownloadManager.
                EpubDownloader dler = new EpubDownloader(book, DownloadManager.Instance);
                dler.delete();
            }
        }
    }
}
