/*
 * Copies a book, and the application when needed, onto a USB key, or synchronizes the current
 * user's data for a book already on the key. The constructor shows the remaining copies and the
 * space needed. doAction checks free space, warns about linked books missing from the key, then
 * either opens the key database to synchronize or asks CopyCounter for a copy right. Either path
 * ends in CopyAppAndBook, which copies files on a BackgroundWorker and hands off to
 * CopyFilesCompleted, where a right taken for a failed or canceled new copy is freed, the dialog
 * closes and the result is reported. The fields appFilesToCopy, bookFilesToCopy, newCopy and
 * synchroTarget are set in doAction or Synchronize and read by the later steps, so those steps
 * must run first.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using MiraTec.MusicApp;
using MiraTec.Locale;
using System.Collections.Generic;
using Newtonsoft.Json;
using MiraTec.Model.VO;

namespace MiraTec.USB
{
    class USBCopy : USBDialog
    {
        /// <summary>
        /// Space reserved for the application files. It is added to book.size, in the same unit,
        /// both in the displayed requirement and in the free-space check.
        /// </summary>
        private int appSize = 175;

        /// <summary>
        /// File counts returned by NeedToCopyApp and NeedToCopyBook. Zero skips that copy step, and
        /// both counts feed the progress bar maximum.
        /// </summary>
        private int appFilesToCopy;
        private int bookFilesToCopy;

        /// <summary>
        /// Set only when the book was not yet on the key for this user. It picks copy or
        /// synchronize messages and decides whether the copy right is freed on failure.
        /// </summary>
        private bool newCopy;

        /// <summary>
        /// Localized labels for the direction the user chose; synchroTarget is shown in the success
        /// message.
        /// </summary>
        private string synchroSource;
        private string synchroTarget;

        public USBCopy(DatabaseHelper db, string bId) : base(db,bId, Resource.usb_copy_to_key)
        {
            this.Text = Resource.usb_copy_title;

            // Remaining copies are the limit minus the copies used, e.g. a limit of 5 with 2 used
            // shows 3.
            string copies = String.Format(Resource.usb_copy_number, book.number_copy_usb_limit - book.number_copy_usb);
            // The shown space always includes the application, even if the key already has it; a
            // null book size counts as zero.
            string space = String.Format(Resource.usb_copy_space, appSize + (book.size ?? 0));
            UpdateDetails(copies, space);
        }

        protected override void doAction()
        {
            appFilesToCopy = NeedToCopyApp();

            // The free-space check adds the application only when its files must be copied, e.g. a
            // book of size 300 with app files missing needs 475.
            int space = (int)(book.size ?? 0);
            if (appFilesToCopy > 0)
            {
                space += appSize;
            }
            if (usbFreeSpace < space)
            {
                MessageBox.Show(Resource.usb_copy_space_error, Resource.error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Close();
                return;
            }

            // Opening the key database stamps it with this drive's serial id and the current
            // username.
            DatabaseHelper usbDB = new DatabaseHelper(usbDataFolder);
            USBSerialNumber usbSerial = new USBSerialNumber();
            usbDB.app.USBId = usbSerial.getIdFromDrive(usbDrive);
            usbDB.app.USBUsername = dbHelper.currentUser.username;

            // Externals are a JSON list of book ids. Any that exist locally but not on the key are
            // listed by title in an information message, and the copy still goes on.
            string externals = dbHelper.books.getBookExternals(bookId);
            if (externals != null)
            {
                string externalsNotFound = "";

                List<string> externalList = JsonConvert.DeserializeObject<List<string>>(externals);
                foreach (string externalId in externalList)
                {
                    BookVO externalBookInUSB = usbDB.books.loadBook(externalId);
                    BookVO externalBookInApp = dbHelper.books.loadBook(externalId);

                    if (externalBookInUSB==null && externalBookInApp != null)
                    {
                        externalsNotFound += "- "+ externalBookInApp.title + "\r\n";
                    }
                    
                }

                if ( externalsNotFound != "")
                {
                    MessageBox.Show(String.Format(Resource.usb_copy_externals, book.title, externalsNotFound), Resource.usb_copy_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            // The book counts as already on the key only if both its record and the current user's
            // record exist there; otherwise a new copy is made.
            BookVO bookVO = usbDB.books.loadBook(bookId);
            BookVO bookUserVO = usbDB.usersBooks.loadUserBook(dbHelper.currentUser.username, bookId);

            // Counted before the branch because both Synchronize and CopyAppAndBook read it.
            bookFilesToCopy = NeedToCopyBook(usbDB);
            if (bookVO != null && bookUserVO != null)
            {     
                //Synchro
                Synchronize(usbDB);
            }
            else
            {
                newCopy = true;
                usbDB.Close();

                SetProgressDetail(Resource.copy_counter_checking);
                // Copying continues only from CheckRightsResult, once CopyCounter reports the
                // outcome of the rights request.
                CopyCounter check = new CopyCounter(book, dbHelper, CheckRightsResult);
                check.CheckGetRights();
            }

         
        }
        /// <summary>
        /// A refused right closes the dialog with nothing copied. A granted one copies the app, the
        /// book and user data from the local database to the key.
        /// </summary>
        private void CheckRightsResult(bool success)
        {
            if(!success)
            {
                Close();
                return;
            }

            CopyAppAndBook(true, DatabaseHelper.CopyUserData.FromDBToOther);
        }

        /// <summary>
        /// Compares the latest user-data dates on the key and locally for this user and book. The
        /// newer side is proposed first; if the user declines, the opposite direction is offered,
        /// and declining both closes the dialog. Equal dates with nothing missing end with a
        /// nothing-to-do message. Equal dates with missing files copy those files and refresh the
        /// key database without moving user data.
        /// </summary>
        private void Synchronize(DatabaseHelper db)
        {
            DateTime usbLastDate = db.GetLastUserDataDate(dbHelper.currentUser.username, bookId);
            DateTime localLastDate = dbHelper.GetLastUserDataDate(dbHelper.currentUser.username, bookId);

            //Local To USB
            if (usbLastDate< localLastDate)
            {
                synchroSource = Resource.usb_synchronize_computer;
                synchroTarget = Resource.usb_synchronize_usb;

                if (MessageBox.Show(String.Format(Resource.usb_synchronize_auto, book.title, synchroSource, synchroTarget), Resource.usb_synchronize_confirm_title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    SynchronizeFromLocalToUSB(db);
                    CopyAppAndBook(false, DatabaseHelper.CopyUserData.NoneWithoutReset);
                }
                else
                {
                    synchroSource = Resource.usb_synchronize_usb;
                    synchroTarget = Resource.usb_synchronize_computer;

                    if (MessageBox.Show(String.Format(Resource.usb_synchronize_choice, synchroSource, synchroTarget), Resource.usb_synchronize_confirm_title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        SynchronizeFromUSBToLocal(db);
                        CopyAppAndBook(false, DatabaseHelper.CopyUserData.NoneWithoutReset);
                    }
                    else
                    {
                        Close();
                    }
                }
            }
            //Usb to Local
            else if (usbLastDate > localLastDate)
            {
                synchroSource = Resource.usb_synchronize_usb;
                synchroTarget = Resource.usb_synchronize_computer;

                if (MessageBox.Show(String.Format(Resource.usb_synchronize_auto, book.title, synchroSource, synchroTarget), Resource.usb_synchronize_confirm_title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    SynchronizeFromUSBToLocal(db);
                    CopyAppAndBook(false, DatabaseHelper.CopyUserData.NoneWithoutReset);
                }
                else
                {
                    synchroSource = Resource.usb_synchronize_computer;
                    synchroTarget = Resource.usb_synchronize_usb;

                    if (MessageBox.Show(String.Format(Resource.usb_synchronize_choice, synchroSource, synchroTarget), Resource.usb_synchronize_confirm_title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        SynchronizeFromLocalToUSB(db);
                        CopyAppAndBook(false, DatabaseHelper.CopyUserData.NoneWithoutReset);
                    }
                    else
                    {
                        Close();
                    }
                }
            }
            else if (appFilesToCopy == 0 && bookFilesToCopy == 0)
            {
                MessageBox.Show(String.Format(Resource.usb_synchronize_nothing, book.title), Resource.usb_synchronize_nothing_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
            else
            {
                synchroTarget = Resource.usb_synchronize_usb;
                MessageBox.Show(String.Format(Resource.usb_synchronize_app_book, book.title), Resource.usb_synchronize_confirm_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                CopyAppAndBook(true, DatabaseHelper.CopyUserData.NoneWithoutReset);
            }

            db.Close();
        }

        /// <summary>
        /// Runs the file copy on a BackgroundWorker. updateDB is false after a synchronization
        /// because the user data was already moved; copyData tells CopyToDB which way to move user
        /// data.
        /// </summary>
        private void CopyAppAndBook(bool updateDB, DatabaseHelper.CopyUserData copyData)
        {
            
            // The first 50 steps stand for work already done, so the bar starts part filled. For
            // example, 20 app files and 30 book files give a maximum of 100, starting at 50.
            GetProgressBar().Maximum = 50 + appFilesToCopy + bookFilesToCopy;
            GetProgressBar().Value = 50;

            BackgroundWorker bw = new BackgroundWorker();
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CopyFilesCompleted);
            bw.DoWork += delegate (object o, DoWorkEventArgs ev)
            {

                if (appFilesToCopy > 0)
                {
                    if (newCopy)
                    {
                        SetProgressDetail(Resource.usb_copy_app);
                    }
                    else
                    {
                        SetProgressDetail(Resource.usb_synchronize_app);
                    }

                    CopyAndUpdateUSBApp();

                    // A cancel or error during the app copy skips the book copy and the database
                    // update; CopyFilesCompleted then reports it.
                    if (canceled || error)
                        return;

                }

                if (bookFilesToCopy > 0)
                {
                    if (newCopy)
                    {
                        SetProgressDetail(Resource.usb_copy_book);
                    }
                    else
                    {
                        SetProgressDetail(Resource.usb_synchronize_book);
                    }
                    //copy book

                    string epubFolderPath = Path.Combine(PathHelper.GetEpubsRootFolder(), "epubs/" + bookId);
                    // Book files go from the local epubs folder to epubs/<bookId> under the key's
                    // data folder.
                    DirectoryCopy(epubFolderPath, usbDataFolder + "/epubs/" + bookId);

                    if (canceled || error)
                        return;
                }

                if (updateDB)
                {
                    //copy db
                    dbHelper.CopyToDB(usbDataFolder, dbHelper.currentUser.username, bookId, copyData);
                }
            };

            bw.RunWorkerAsync();
        }

        private void CopyFilesCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            // Captured first: error covers failures flagged by the copy helpers, and e.Error holds
            // an exception thrown out of DoWork.
            bool failed = error || e.Error != null;
            if (newCopy)
            {
                // For a new copy, the right reserved in doAction is given back when the copy was
                // canceled or flagged an error.
                if (canceled || error)
                {
                    Trace.WriteLine("Usb copy cancel (" + canceled + ") or error (" + error + ")");
                    CopyCounter free = new CopyCounter(book, dbHelper, FreeRightsResult);
                    free.FreeRights();
                }
            }

            GetProgressBar().Value = GetProgressBar().Maximum;
            SetProgressDetail("");
            Close();

            // A cancel closes the dialog silently, with no message.
            if (canceled)
                return;

            if (failed)
            {
                MessageBox.Show(Resource.usb_copy_fail, Resource.usb_copy_fail_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                Process process = new Process();
                // On success, sync.exe from the running assembly's folder is started without a
                // window, with the key drive as argument. It is not waited on.
                process.StartInfo = new ProcessStartInfo(Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), "sync.exe"))
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    Arguments = "/accepteula " + usbDrive
                };
                process.Start();

                if (newCopy)
                {
                    // The success message gives the path of the application copied to the key
                    // root.
                    MessageBox.Show(String.Format(Resource.usb_copy_success, book.title, usbRootFolder + "\\" + AppDomain.CurrentDomain.FriendlyName), Resource.usb_copy_success_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(String.Format(Resource.usb_synchronize_succes, book.title, synchroTarget), Resource.usb_copy_success_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

            }

        }

        /// <summary>
        /// Deletes local annotations and slideshows for this user and book, then copies the key's
        /// user data into the local database and asks the page script to reload user data. The key
        /// database is closed before CopyToDB reads the key folder.
        /// </summary>
        private void SynchronizeFromUSBToLocal(DatabaseHelper db)
        {
            dbHelper.annotations.deleteAnnotations(dbHelper.currentUser.username, bookId, PathHelper.GetUsersDataRootFolder());
            dbHelper.slideshows.DeleteSlideshows(null, dbHelper.currentUser.username, bookId, PathHelper.GetUsersDataRootFolder(), false);
            db.Close();

            dbHelper.CopyToDB(usbDataFolder, dbHelper.currentUser.username, bookId, DatabaseHelper.CopyUserData.FromOtherToDB);

            JSHelper.executeJS(new JSData()
            {
                type = "RELOAD_USER_DATA"
            });
        }

        private void FreeRightsResult(bool success)
        {
            Trace.WriteLine("USB copy free rights : "+success);
        }
        /// <summary>
        /// Mirror of SynchronizeFromUSBToLocal: clears the key's annotations and slideshows for
        /// this user and book, closes the key database, then copies local user data onto the key.
        /// </summary>
        private void SynchronizeFromLocalToUSB(DatabaseHelper db)
        {
            db.annotations.deleteAnnotations(dbHelper.currentUser.username, bookId, usbDataFolder);
            db.slideshows.DeleteSlideshows(null, dbHelper.currentUser.username, bookId, usbDataFolder, false);
            db.Close();

            dbHelper.CopyToDB(usbDataFolder, dbHelper.currentUser.username, bookId, DatabaseHelper.CopyUserData.FromDBToOther);


        }
    }
}
