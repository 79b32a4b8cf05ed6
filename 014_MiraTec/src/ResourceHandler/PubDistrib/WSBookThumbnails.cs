/*
 * Returns the thumbnails JSON that DownloadManager builds for the current user's copy of the book,
 * with 200 when it is not null. A null result leaves the status the base class set, and the
 * request still completes.
 */
using Chromium.Event;
using MiraTec.Download;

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
            ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            string thumbnailsJSON = DownloadManager.Instance.getThumbnailsJSON(dbHelper.currentUser.getBook(bookId));

            if (thumbnailsJSON != null)
            {
                responseContent = thumbnailsJSON;
                responseStatusCode = 200;
                responseStatusText = "OK";
            }

            e.SetReturnValue(true);
            e.Callback.Continue();
        }

    }
}
