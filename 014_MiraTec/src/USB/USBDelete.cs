using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;

using MiraTec.Locale;
using MiraTec.Model.VO;

namespace MiraTec.USB
{
    /// <summary>
    /// Dialog that removes one book from the stick and returns its copy to the server. The reader
    /// itself is removed too once no book is left.
    /// </summary>
    class USBDelete : USBDialog
    {
        public USBDelete(DatabaseHelper db, string bId) : base(db, bId, Resource.usb_delete_from_key)
        {
            Text = Resource.usb_delete_title;

            UpdateNoDetails();
        }

        //----------------------------------
        //------------ DELETE PROCESS --------------
        //----------------------------------
        protected override void doAction()
        {
            // Without shelf.db on the stick there is nothing to remove, and the failure message is
            // shown instead.
            if (File.Exists(Path.Combine(usbDataFolder, "shelf.db")))
            {
                DatabaseHelper db = new DatabaseHelper(usbDataFolder);
                BookVO bookUsbVO = db.books.loadBook(bookId);
                BookVO userBookUsbVO = db.usersBooks.loadUserBook(dbHelper.currentUser.username, bookId);
                db.Close();

                // Only a book linked to this user on the stick is removed, and the server copy is
                // freed before any file is touched.
                if (bookUsbVO != null && userBookUsbVO != null)
                {
                    DialogResult result = MessageBox.Show(string.Format(Resource.usb_delete_confirm, book.title, usbDrive), Resource.usb_delete_confirm_title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        CopyCounter copyCounter = new CopyCounter(book, dbHelper, FreeRightsResult);
                        copyCounter.FreeRights();
                    }
                    else
                    {
                        Close();
                    }
                    return;
                }
            }

            MessageBox.Show(string.Format(Resource.usb_delete_fail, book.title, usbDrive), Resource.usb_delete_fail_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            Close();
        }


        private void FreeRightsResult(bool success)
        {
            // If the server refuses, nothing on the stick changes.
            if (!success)
            {
                Close();
                return;
            }

            DatabaseHelper db = new DatabaseHelper(usbDataFolder);
            db.books.DeleteBook(bookId);
            db.usersBooks.DeleteBook(bookId);

            // Checked after the book rows are deleted, so it is true when this was the last book.
            bool needToDeleteApp = !db.books.HasBooks();
            string epubFolder = usbDataFolder + "/epubs/" + bookId;
            db.Close();

            int filesCount = 0;
            if (needToDeleteApp)
            {
                // Deleting shelf.db is tried up to four times, waiting 100, 200, 300, then 400 ms,
                // and retrying on IOException. After the fourth failure the loop simply ends.
                int err = 1;
                while (err > 0 && err < 5)
                {
                    try
                    {
                        Thread.Sleep(err * 100);
                        File.Delete(Path.Combine(usbDataFolder, "shelf.db"));
                        err = 0;
                    }
                    catch (IOException)
                    {
                        err++;
                    }
                }

                // on cherche le nb total de fichier a supprimé
                filesCount = Directory.GetFiles(usbRootFolder, "*.*", SearchOption.AllDirectories).Count();
            }
            else
            {
                // on cherche le nb total de fichier a supprimé
                filesCount = Directory.Exists(epubFolder) ? Directory.GetFiles(epubFolder, "*.*", SearchOption.AllDirectories).Count() : 0;
            }

            // Init progress bar
            GetProgressBar().Maximum = filesCount;

            BackgroundWorker worker = new BackgroundWorker();
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DeleteFilesCompleted);
            worker.DoWork += (object o, DoWorkEventArgs ev) =>
            {
                SetProgressDetail(Resource.usb_delete_book);
                // The book folder goes first, then the rest of usbRootFolder when the reader is
                // removed too.
                DirectoryDelete(epubFolder);
                if (needToDeleteApp)
                {
                    SetProgressDetail(Resource.usb_delete_app);
                    DirectoryDelete(usbRootFolder);
                }
            };
            worker.RunWorkerAsync();
        }
        private void DeleteFilesCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SetProgressDetail("");
            Close();
            if (e.Error != null)
            {
                MessageBox.Show(string.Format(Resource.usb_delete_fail, book.title, usbDrive), Resource.usb_delete_fail_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (canceled) return;
            MessageBox.Show(string.Format(Resource.usb_delete_success, book.title, usbDrive), Resource.usb_delete_success_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        // -------------------------------------------
        //  SUPPRESSION DU LIVRE ET DE L'APPLICATION
        // -------------------------------------------
        private void DirectoryDelete(string sourceDirName)
        {
            // A cancel stops the walk, and files already deleted stay deleted.
            if (canceled) return;

            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            if (!dir.Exists)
            {
                return;
            }

            // Any exception ends the walk and is passed on, so the failure message is shown
            // instead of the completion message.
            try
            {
                DirectoryInfo[] dirs = dir.GetDirectories();
                FileInfo[] files = dir.GetFiles();

                //Delete the files in the directory.
                foreach (FileInfo file in files)
                {
                    File.Delete(file.FullName);
                    if (canceled) return;
                    // One progress step per deleted file, run on the UI thread.
                    Invoke(updateProgressDelegate);
                }

                // recurr on sub directories		
                foreach (DirectoryInfo subdir in dirs)
                {
                    DirectoryDelete(subdir.FullName);
                }

                if (canceled) return;

                //Delete the directory.
                Directory.Delete(sourceDirName, true);
            }
            catch (Exception) { throw; }
        }
    }
}
