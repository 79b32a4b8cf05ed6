/*
 * Returns the thumbnails JSON that DownloadManager gives for the current user's copy of the book,
 * with 200, or leaves the base default status when it returns null.
 */
using System;

using Chromium;
using Chromium.Event;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookThumbnails : PubDistribResourceHandler
    {
        private DatabaseHelper dbHelper;
        private string bookId;

        public WSBookThumbnails(DatabaseHelper db, string bId)
        {
            dbHelper = db;
            bookId = bId;

            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
        }

        void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e)
        {
            string thumbnailsJson = Download.DownloadManager.Instance.getThumbnailsJSON(dbHelper.currentUser.getBook(bookId));

            if (thumbnailsJson != null)
            {
                responseContent = thumbnailsJson;
                responseStatusCode = 200;
                responseStatusText = "OK";
            }

            e.SetReturnValue(true);
            e.Callback.Continue();
        }
    }
}
