using MiraTec.Locale;
using MiraTec.Model.VO;
using MiraTec.Properties;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace MiraTec.USB
{
    /// <summary>
    /// Entry point for copying a book to the stick or deleting it from the stick. Both dialogs are
    /// shown modal over parentForm on its UI thread.
    /// </summary>
    public class USBManager
    {
        private DatabaseHelper dbHelper;
        private string bookId;
        public static Form parentForm { get; set; }

        public USBManager(DatabaseHelper db, string bId)
        {
            dbHelper = db;
            bookId = bId;
        }

        public void CopyToUSB()
        {
            string externals = dbHelper.books.getBookExternals(bookId);

            // A null externals value stops the copy before any dialog opens.
            if (externals == null)
            {
                BookVO bv = dbHelper.currentUser.getBook(bookId);
                MessageBox.Show(string.Format(Resource.usb_book_never_opened, bv.title), Resource.error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Callers may be on another thread, so the dialog is moved onto parentForm's thread.
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new USBDelegate(CopyUSB));
                return;
            }
            CopyUSB();
        }
        private void CopyUSB()
        {
            USBCopy usbd = new USBCopy(dbHelper, bookId);
            usbd.ShowDialog(parentForm);
        }

        //-------------------------------
        public static bool CheckUSBID(DatabaseHelper db)
        {
            bool cancel = false;
            string usbId = db.app.USBId;
            if (usbId != null)
            {
                USBSerialNumber usbInfo = new USBSerialNumber();
                // The drive root of the running executable, such as E:\.
                string usbDrive = Path.GetPathRoot(Assembly.GetExecutingAssembly().Location);
                string usbCurrentId = usbInfo.getIdFromDrive(usbDrive);
                if (usbId != usbCurrentId) cancel = true;
            }
            else
            {
                // Raccroc sinon le test est passé au démarrage de la dernière version
                cancel = Settings.Default.ModeUSB;
            }

            // readerKey incorrecte (même code exécuté du PC)
            if (cancel)
            {
                MessageBox.Show(Resource.usb_check_error, Resource.error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return !cancel;
        }

        public void DeleteUSB(string bookId)
        {
            // Same thread hop as CopyToUSB.
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke((MethodInvoker)delegate { ShowDelete(bookId); });
                return;
            }
            ShowDelete(bookId);
        }
        private void ShowDelete(string id)
        {
            USBDelete usbd = new USBDelete(dbHelper, id);
            usbd.ShowDialog(parentForm);
        }

        private delegate void USBDelegate();
    }
}
