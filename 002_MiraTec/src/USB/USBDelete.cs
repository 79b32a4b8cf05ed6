/*
 * Removes a book from a USB key, and the application too when it was the last book. doAction
 * checks that the key's shelf.db holds both the book and the current user's record, then asks for
 * confirmation. CopyCounter then frees the copy right and calls FreeRightsResult. That callback
 * deletes the records, decides whether the whole application must go, sizes the progress bar and
 * deletes files on a BackgroundWorker, whose completion shows failure or success.
 */
using MiraTec.Locale;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using VO = MiraTec.Model.VO;

namespace MiraTec.USB
{
    class USBDelete : USBDialog
    {
        /// <summary>
        /// Set by DirectoryDelete on any exception and read only after the worker completes.
        /// </summary>
        private bool deleteFailed;

     

        public USBDelete(DatabaseHelper db, string bId) : base(db, bId, Resource.usb_delete_from_key)
        {
            this.Text = Resource.usb_delete_title;
            UpdateNoDetails();
         
        }

        protected override void doAction()
        {
          
            // Without shelf.db on the key, or without both records, the book is treated as absent
            // and the failure message is shown.
            if (File.Exists(Path.Combine(usbDataFolder, "shelf.db")))
            {
                DatabaseHelper helper = new DatabaseHelper(usbDataFolder);
                VO.BookVO bookVO = helper.books.loadBook(bookId);
                VO.BookVO bookUserVO = helper.usersBooks.loadUserBook(dbHelper.currentUser.username, bookId);
                helper.Close();

                if (bookVO != null && bookUserVO != null)
                {

                    if (MessageBox.Show(String.Format(Resource.usb_delete_confirm, book.title, usbDrive), Resource.usb_delete_confirm_title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        CopyCounter free = new CopyCounter(book, dbHelper, FreeRightsResult);
                        free.FreeRights();
                    }
                    else
                    {
                        Close();
                    }

                    // Whatever the answer, the failure message below is not reached.
                    return;
                }

            }

            MessageBox.Show(String.Format(Resource.usb_delete_fail, book.title, usbDrive), Resource.usb_delete_fail_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            Close();
        }


        private void FreeRightsResult(bool success)
        {
            if (!success)
            { 
                Close();
                return;
            }

            DatabaseHelper db = new DatabaseHelper(usbDataFolder);
            db.books.DeleteBook(bookId);
            db.usersBooks.DeleteBook(bookId);

            // Checked after this book's record is removed, so it is true when this was the last
            // book on the key.
            bool needToDeleteApp = !db.books.HasBooks();
            string epubFolder = usbDataFolder + "/epubs/" + bookId;

            db.Close();

            int fileToDelete = 0;
            if (needToDeleteApp)
            {

                // Deleting shelf.db is tried up to four times, waiting 100, 200, 300 and then 400
                // ms before each try. Only an IOException triggers a retry; after four failures
                // the loop ends and the work goes on.
                int count = 1;
                while (count < 5 && count > 0)
                {
                    try
                    {
                        Thread.Sleep(count * 100);
                        File.Delete(Path.Combine(usbDataFolder, "shelf.db"));
                        count = 0;
                    }
                    catch (IOException)
                    {
                        count++;
                    }
                }

                // When the application is removed, the bar counts every file under the key root.
                // Otherwise it counts only the book's files, or zero if the book's folder is gone.
                fileToDelete = Directory.GetFiles(usbRootFolder, "*.*", SearchOption.AllDirectories).Count();
            } else
            {
                fileToDelete = Directory.Exists(epubFolder) ? Directory.GetFiles(epubFolder, "*.*", SearchOption.AllDirectories).Count() : 0;
            }

            GetProgressBar().Maximum = fileToDelete;

            BackgroundWorker bw = new BackgroundWorker();
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DeleteFilesCompleted);
            bw.DoWork += delegate (object o, DoWorkEventArgs ev)
            {
                //delete book
                SetProgressDetail(Resource.usb_delete_book);
                DirectoryDelete(epubFolder);

                if (needToDeleteApp)
                {
                    SetProgressDetail(Resource.usb_delete_app);
                    DirectoryDelete(usbRootFolder);
                }
            };
            bw.RunWorkerAsync();
        }

        private void DeleteFilesCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            SetProgressDetail("");
            Close();
            // A failure takes precedence over a cancel, and a cancel without an error shows no
            // message.
            if (e.Error != null || deleteFailed)
                MessageBox.Show(String.Format(Resource.usb_delete_fail, book.title, usbDrive), Resource.usb_delete_fail_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            else if (!canceled)
                MessageBox.Show(String.Format(Resource.usb_delete_success, book.title, usbDrive), Resource.usb_delete_success_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


        /// <summary>
        /// Files are removed one at a time to advance the progress bar, then the folder is removed
        /// recursively. A cancel stops between files, and any error is recorded, leaving whatever
        /// was not yet deleted.
        /// </summary>
        private void DirectoryDelete(string sourceDirName)
        {
            if (canceled)
                return;

            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                return;
            }

            try
            {
                // Subfolders are listed before the files are removed and each is emptied
                // recursively, so the progress bar also advances for nested files.
                DirectoryInfo[] dirs = dir.GetDirectories();

                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo f in files)
                {
                    File.Delete(f.FullName);
                    if (canceled)
                        return;

                    // This runs on the worker thread, so the progress update is marshalled to the
                    // form's thread.
                    this.Invoke(updateProgressDelegate);
                }

                foreach (DirectoryInfo subdir in dirs)
                {
                    DirectoryDelete(subdir.FullName);
                }

                if (canceled)
                    return;

                // Reached only when no cancel came. The recursive delete removes whatever is left
                // of the folder.
                Directory.Delete(sourceDirName, true);
            }
            catch (Exception)
            {
                deleteFailed = true;
            }
        }
    }
}
