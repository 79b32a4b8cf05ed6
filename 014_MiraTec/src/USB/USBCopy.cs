using MiraTec.Locale;
using MiraTec.Model.VO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace MiraTec.USB
{
    /// <summary>
    /// Dialog that copies the reader and one book onto the stick. When that book is already there
    /// for this user, it synchronizes the user's notes between the computer and the stick instead.
    /// </summary>
    class USBCopy : USBDialog
    {
        private int appFilesToCopy;
        private int bookFilesToCopy;
        private bool newCopy;
        private string synchroSource;
        private string synchroTarget;
        /// <summary>
        /// Size of the reader itself, in the same unit as book.size and usbFreeSpace. For example,
        /// a book of size 25 shows 200 needed.
        /// </summary>
        private int appSize = 175;

        public USBCopy(DatabaseHelper db, string bId) : base(db, bId, Resource.usb_copy_to_key)
        {
            Text = Resource.usb_copy_title;

            string number = Resource.usb_copy_number;
            // Copies still allowed, so a limit of 3 with 1 used shows 2.
            number = String.Format(number, book.number_copy_usb_limit - book.number_copy_usb);

            string space = Resource.usb_copy_space;
            space = String.Format(space, appSize + (book.size ?? 0));

            UpdateDetails(number, space);
        }

        //----------------------------------
        //------------ COPY PROCESS --------------
        //----------------------------------
        protected override void doAction()
        {
            appFilesToCopy = NeedToCopyApp();
            int totalSize = (int)(book.size ?? 0);
            // The reader's size only counts when some of its files still need copying.
            if (appFilesToCopy > 0) totalSize += appSize;
            // This is checked before anything is written to the stick or asked of the server.
            if (usbFreeSpace < totalSize)
            {
                MessageBox.Show(Resource.usb_copy_space_error, Resource.error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Close();
                return;
            }

            // Opens the stick's own database under usbDataFolder and binds it to this stick's id
            // and the current user.
            DatabaseHelper db = new DatabaseHelper(usbDataFolder);
            USBSerialNumber usbInfo = new USBSerialNumber();
            db.app.USBId = usbInfo.getIdFromDrive(usbDrive);
            db.app.USBUsername = dbHelper.currentUser.username;

            // Check if last book has externals
            string externals = dbHelper.books.getBookExternals(bookId);
			if (externals != null)
			{
				string leftBehind = "";
				// externals holds a JSON list of book ids. Books present on this computer but
				// missing from the stick are listed. The message is only informational, and the
				// copy goes on.
				List<string> lastIdEpubs = JsonConvert.DeserializeObject<List<string>>(externals);
				foreach(string epubID in lastIdEpubs)
				{
					BookVO bvUsb = db.books.loadBook(epubID);
					BookVO bvDb = dbHelper.books.loadBook(epubID);

					if ( bvUsb == null && bvDb != null)
					{
						leftBehind += "- "+bvDb.title + "\r\n";
					}
				}

				if (leftBehind != "")
				{
					MessageBox.Show(string.Format(Resource.usb_copy_externals, book.title, leftBehind), Resource.usb_copy_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}

			BookVO bookUsbVO = db.books.loadBook(bookId);
            BookVO userBookUsbVO = db.usersBooks.loadUserBook(dbHelper.currentUser.username, bookId);
            bookFilesToCopy = NeedToCopyBook(db);

            // If both the book and the user's link to it are on the stick, an earlier copy exists,
            // so no new copy is counted and only a sync runs.
            if (bookUsbVO != null && userBookUsbVO != null)
            {
                Synchronize(db);    // Synchonisation de la derniere copie sur cle
                return;
            }
            
            // From here on it is a new copy, and the stick database is not used again on this
            // path.
            newCopy = true;
            db.Close();

            SetProgressDetail(Resource.copy_counter_checking);
            // The server is asked for a copy only now, and its answer arrives in
            // CheckRightsResult.
            CopyCounter copyCounter = new CopyCounter(book, dbHelper, CheckRightsResult);
            copyCounter.CheckGetRights();
        }

        private void CheckRightsResult(bool success)
        {
            if (!success)
            {
                Close();
                return;
            }
            // User data goes from the computer into the stick's database.
            CopyAppAndBook(true, DatabaseHelper.CopyUserData.FromDBToOther);
        }

        //----------------------------------------
        //------------ SYNCHRONISATION --------------
        //----------------------------------------
        private void Synchronize(DatabaseHelper db)
        {
            // regarde quel est le livre le + récent : dbHelper ou usbDb
            DateTime usbDate = db.GetLastUserDataDate(dbHelper.currentUser.username, bookId);
            // The side with the later user-data date is offered as the source. If the user
            // declines, the reverse direction is offered, and declining both closes the dialog
            // without copying.
            DateTime appDate = dbHelper.GetLastUserDataDate(dbHelper.currentUser.username, bookId);
            if (usbDate < appDate)              // app plus récent que USB
            {
                // copie automatique de app vers USB
                synchroSource = Resource.usb_synchronize_computer;
                synchroTarget = Resource.usb_synchronize_usb;
                DialogResult result = MessageBox.Show(string.Format(Resource.usb_synchronize_auto, book.title, synchroSource, synchroTarget), Resource.usb_synchronize_confirm_title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    SynchronizeFromLocalToUSB(db);
                    CopyAppAndBook(false, DatabaseHelper.CopyUserData.NoneWithoutReset);
                }
                else
                {
                    // demande confirmation si usb --> app
                    synchroSource = Resource.usb_synchronize_usb;
                    synchroTarget = Resource.usb_synchronize_computer;
                    result = MessageBox.Show(string.Format(Resource.usb_synchronize_choice, synchroSource, synchroTarget), Resource.usb_synchronize_confirm_title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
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
            else if (usbDate > appDate)         // usb plus récent que app
            {
                // copie automatique de usb vers app 
                synchroSource = Resource.usb_synchronize_usb;
                synchroTarget = Resource.usb_synchronize_computer;
                DialogResult result = MessageBox.Show(string.Format(Resource.usb_synchronize_auto, book.title, synchroSource, synchroTarget), Resource.usb_synchronize_confirm_title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    SynchronizeFromUSBToLocal(db);
                    CopyAppAndBook(false, DatabaseHelper.CopyUserData.NoneWithoutReset);
                }
                else
                {
                    // demande confirmation si app --> usb
                    synchroSource = Resource.usb_synchronize_computer;
                    synchroTarget = Resource.usb_synchronize_usb;
                    result = MessageBox.Show(string.Format(Resource.usb_synchronize_choice, synchroSource, synchroTarget), Resource.usb_synchronize_confirm_title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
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
            else                            // usb et app aussi récents
            {
                // With equal dates there is no user data to move, so only files that still need
                // copying are copied.
                if (appFilesToCopy == 0 && bookFilesToCopy == 0)
                {
                    MessageBox.Show(string.Format(Resource.usb_synchronize_nothing, book.title), Resource.usb_synchronize_nothing_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Close();
                }
                else
                {
                    synchroTarget = Resource.usb_synchronize_usb;
                    MessageBox.Show(string.Format(Resource.usb_synchronize_app_book, book.title), Resource.usb_synchronize_confirm_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    CopyAppAndBook(true, DatabaseHelper.CopyUserData.NoneWithoutReset);
                }
            }
            db.Close();
        }

        private void CopyAppAndBook(bool updateDB, DatabaseHelper.CopyUserData copyData)
        {
            // Init progress bar
            GetProgressBar().Maximum = 50 + appFilesToCopy + bookFilesToCopy;
            GetProgressBar().Value = 50;

            // Copie sur USB en Background Worker
            BackgroundWorker worker = new BackgroundWorker();
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CopyFilesCompleted);
            // Runs off the UI thread. The app is copied before the book, and a cancel or error
            // stops everything before the database update.
            worker.DoWork += (object o, DoWorkEventArgs ev) =>
            {
                if (appFilesToCopy > 0)
                {
                    // Copie application
                    if (newCopy) SetProgressDetail(Resource.usb_copy_app);
                    else SetProgressDetail(Resource.usb_synchronize_app);
                    CopyAndUpdateUSBApp();
                    if (canceled || error) return;
                }

                if (bookFilesToCopy > 0)
                {
                    // Copie livre
                    if (newCopy) SetProgressDetail(Resource.usb_copy_book);
                    else SetProgressDetail(Resource.usb_synchronize_book);
                    string epubSourceFolder = Path.Combine(PathHelper.GetEpubsRootFolder(), "epubs/" + bookId);
                    string epubDestFolder = usbDataFolder + "/epubs/" + bookId;
                    DirectoryCopy(epubSourceFolder, epubDestFolder);
                    if (canceled || error) return;
                }

                // update de la BDD sur la cle
                if (updateDB)
                {
                    // The sync paths that already moved the user data pass false here.
                    dbHelper.CopyToDB(usbDataFolder, dbHelper.currentUser.username, bookId, copyData);
                }
            };
            worker.RunWorkerAsync();
        }
        private void CopyFilesCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool failed = error || e.Error != null;
            if (e.Error != null) System.Diagnostics.Trace.WriteLine("Usb copy exception : " + e.Error);
            // cas d'une nouvelle copie
            if (newCopy)
            {
                // A cancelled or failed new copy hands its copy back to the server, and the result
                // is only logged.
                if (canceled || error)  // l'utilisateur a demandé l'annulation OU fin avec erreur
                {
                    System.Diagnostics.Trace.WriteLine("Usb copy cancel (" + canceled + ") or error (" + error + ")");
                    CopyCounter copyCounter = new CopyCounter(book, dbHelper, FreeRightsResult);
                    copyCounter.FreeRights();
                }
            }

            // update de la progress bar gérée dans le DoWork()
            GetProgressBar().Value = GetProgressBar().Maximum;
            // This runs in every case, before the cancel and error checks.
            SetProgressDetail("");
            Close();
            if (canceled) return;
            if (failed)
            {
                MessageBox.Show(Resource.usb_copy_fail, Resource.usb_copy_fail_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // force le sync
            var psi = new ProcessStartInfo(Path.Combine(Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).ToString(), "sync.exe"))
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                Arguments = "/accepteula " + usbDrive
            };
            // Started without waiting for it to finish.
            Process.Start(psi);

            // Affichage des messages "copie terminée"
            if (newCopy)
            {
                // The success message names the reader's executable on the stick, built from the
                // running assembly's name.
                MessageBox.Show(string.Format(Resource.usb_copy_success, book.title, usbRootFolder + "\\" + AppDomain.CurrentDomain.FriendlyName), Resource.usb_copy_success_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(string.Format(Resource.usb_synchronize_succes, book.title, synchroTarget), Resource.usb_copy_success_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        // -------------------------------------------
        //  SYNCHRO DE LA COPIE USB
        // -------------------------------------------
        // Cas d'une synchro de USB vers l'application
        private void SynchronizeFromUSBToLocal(DatabaseHelper db)
        {
            // Nettoie les annotations
            dbHelper.annotations.deleteAnnotations(dbHelper.currentUser.username, bookId, PathHelper.GetUsersDataRootFolder());
            // Local notes and slideshows for this book are cleared first and then refilled from
            // the stick. db is closed before CopyToDB reads from the stick folder.
            dbHelper.slideshows.DeleteSlideshows(null, dbHelper.currentUser.username, bookId, PathHelper.GetUsersDataRootFolder(), false);
            db.Close();

            // Copie les nouvelles
            dbHelper.CopyToDB(usbDataFolder, dbHelper.currentUser.username, bookId, DatabaseHelper.CopyUserData.FromOtherToDB);

            // reload
            JSData jsData = new JSData()
            {
                type = "RELOAD_USER_DATA",
            };
            // Tells the page to reload user data from the updated local database.
            JSHelper.executeJS(jsData);
        }

        // Apres la copie de gestion du counter, si illisible, on va pas chercher plus loin
        private void FreeRightsResult(bool success)
        {
            // Nothing else is done. On failure the local copy count stays as it was.
            System.Diagnostics.Trace.WriteLine("USB copy free rights : " + success);
        }

        // Cas d'une synchro de l'application vers USB
        private void SynchronizeFromLocalToUSB(DatabaseHelper db)
        {
            // Nettoie les annotations
            db.annotations.deleteAnnotations(dbHelper.currentUser.username, bookId, usbDataFolder);
            // Mirror of SynchronizeFromUSBToLocal: the stick's notes and slideshows are cleared
            // and then refilled from the computer.
            db.slideshows.DeleteSlideshows(null, dbHelper.currentUser.username, bookId, usbDataFolder, false);
            db.Close();
            // Copie les nouvelles
            dbHelper.CopyToDB(usbDataFolder, dbHelper.currentUser.username, bookId, DatabaseHelper.CopyUserData.FromDBToOther);
        }
    }
}
