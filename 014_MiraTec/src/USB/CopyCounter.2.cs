using MiraTec.HTTP;
using MiraTec.Model.VO;

namespace MiraTec.USB
{
    public delegate void CopyCounterDelegate(bool success);

    /// <summary>
    /// Asks the server to take or return one USB copy of a book, and keeps the book's local copy
    /// count in step with the server's answer.
    /// </summary>
    class CopyCounter
    {
        private readonly BookVO book;
        private HTTPManager httpManager;
        private readonly CopyCounterDelegate result;

        public CopyCounter(BookVO book, DatabaseHelper dbHelper, CopyCounterDelegate result)
        {
            this.book = book;
            this.result = result;
            httpManager = new HTTPManager(dbHelper.app.getSerial(), dbHelper.currentUser.password);
        }

        // cas d'un nouvelle copie
        public void CheckGetRights()
        {
            // Refuses locally, with no server call, once the limit is reached.
            if (book.number_copy_usb < book.number_copy_usb_limit)
            {
                httpManager.copyCounter(book.id, 1, getCopyCounterResult);
            }
            else
            {
                result(false);
            }
        }

        // cas d'une nouvelle copie
        // cas d'une suppression
        public void FreeRights()
        {
            httpManager.copyCounter(book.id, -1, freeRightsResult);
        }

        /// <summary>
        /// The local count changes only when the server confirms, and the caller is told the
        /// outcome either way.
        /// </summary>
        private void getCopyCounterResult(bool success)
        {
            if (success)
            {
                book.number_copy_usb++;
            }
            result(success);
        }

        private void freeRightsResult(bool success)
        {
            if (success)
            {
                book.number_copy_usb--;
            }
            result(success);
        }
    }
}
