using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Linq;
using MiraTec.Model.VO;
using MiraTec.Locale;
using MiraTec.Helpers;
using System.Threading;
using System.Globalization;
using System.Drawing;

namespace MiraTec.USB
{
    /// <summary>
    /// Base dialog for copying to a removable drive. ActionBtn_Click prepares the folders and
    /// checks the stick's owner, then hands off to doAction.
    /// </summary>
    public class USBDialog : Form
    {
        private ListView deviceList;
        private ProgressBar actionProgress;
        private Button CancelBtn;
        private Button ActionBtn;
        private Label IntroLabel;
        private Label bookTitle;

        protected DatabaseHelper dbHelper;
        protected String bookId;
        protected BookVO book;

        protected string usbRootFolder;
        protected string usbFolder;
        protected string usbDataFolder;

        protected string usbDrive;
        protected int usbFreeSpace;

        protected bool canceled;
        protected bool error;

        protected delegate void UpdateProgressDelegate();
        protected UpdateProgressDelegate updateProgressDelegate;

        private Label ProgressDetail;
        private string progressDetail;

        private delegate void SetProgressDetailDelegate();
        private SetProgressDetailDelegate setProgressDetailDelegate;

        private Label NeededSpace;
        private Panel DetailPanel;
        private Label NumberCopy;

        public USBDialog(DatabaseHelper db, String bId, string actionLabel)
        {
            Trace.WriteLine("USBDialog - The current UI culture is : " + Thread.CurrentThread.CurrentUICulture.Name);
            // An empty Config.Language keeps the system culture.
            if (Config.Language != "")
            {
                Trace.WriteLine("USBDialog - Setting language : " + Config.Language);
                Thread.CurrentThread.CurrentCulture = new CultureInfo(Config.Language);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Config.Language);
                Trace.WriteLine("USBDialog - The current UI culture is : " + Thread.CurrentThread.CurrentUICulture.Name);
            }

            dbHelper = db;
            bookId = bId;
            book = dbHelper.currentUser.getBook(bookId);

            updateProgressDelegate = new UpdateProgressDelegate(UpdateProgress);
            setProgressDetailDelegate = new SetProgressDetailDelegate(UpdateProgressDetail);

            InitializeComponent();

            // Maximum 100 is only a starting value. Subclasses reach the bar through
            // GetProgressBar.
            actionProgress.Minimum = 1;
            actionProgress.Maximum = 100;
            actionProgress.Value = 1;
            actionProgress.Step = 1;
            bookTitle.Text = book.title;
            IntroLabel.Text = Resource.usb_select_stick;
            ActionBtn.Text = actionLabel;
            CancelBtn.Text = Resource.cancel;

            deviceList.Columns.Add(Resource.usb_device_name, 200);
            // A width of -2 sizes the column to fit its header.
            deviceList.Columns.Add(Resource.usb_device_drive, -2);
            deviceList.Columns.Add(Resource.usb_device_space, -2);

            deviceList.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(DeviceSelectionChanged);

            UpdateDevicesList();
        }

        private void UpdateDevicesList()
        {
            DriveInfo[] drives = DriveInfo.GetDrives();

            foreach (DriveInfo drive in drives)
            {
                // IsReady is tested first, so VolumeLabel and TotalFreeSpace are never read on a
                // drive that is not ready.
                if (drive.IsReady && drive.DriveType == DriveType.Removable)
                    deviceList.Items.Add(
                        new ListViewItem(new string[4] {
                                drive.VolumeLabel,
                                drive.Name,
                                drive.TotalFreeSpace / 1024 / 1024 + " Mo",
                                null
                        })
                    );
            }
        }

        protected void UpdateDetails(string numberCopy, string neededSpace)
        {
            DetailPanel.Visible = true;
            NumberCopy.Text = numberCopy;
            NeededSpace.Text = neededSpace;
        }

        /// <summary>
        /// Moves the list up into the space DetailPanel would use when no details are shown.
        /// </summary>
        protected void UpdateNoDetails()
        {
            IntroLabel.Location = new Point(5, 38);
            deviceList.Location = new Point(5, 55);
            deviceList.Height = 180;
        }

        private void DeviceSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // The list is single-select, so the button is enabled only while an item is selected.
            ActionBtn.Enabled = e.IsSelected;
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            canceled = true;
            Close();
        }

        private void ActionBtn_Click(object sender, EventArgs e)
        {
            // SubItems[1] holds drive.Name, e.g. "E:\".
            usbDrive = deviceList.SelectedItems[0].SubItems[1].Text;
            usbFreeSpace = Int32.Parse(deviceList.SelectedItems[0].SubItems[2].Text.Substring(0, deviceList.SelectedItems[0].SubItems[2].Text.Length - 3));

            usbRootFolder = Path.Combine(usbDrive, Config.USBFolder);
            usbFolder = Path.Combine(usbRootFolder, ".app");
            try
            {
                // CreateDirectory also creates usbRootFolder and does nothing if the folder
                // exists. A failure is only traced and the flow continues.
                DirectoryInfo di = System.IO.Directory.CreateDirectory(usbFolder);
                di.Attributes = di.Attributes | FileAttributes.Hidden;
            }
            catch(Exception ex)
            {
                Trace.WriteLine("Error creating usb app folder : " + ex.Message);
            }
            
            // The data folder sits beside ".app", not inside it.
            usbDataFolder = usbRootFolder + "/.data";

            // Migration runs only when the new data folder is missing. "app/data" is taken over
            // ".app/.data" when both exist.
            if (!Directory.Exists(usbDataFolder))
            {
                string oldDataDirectory1 = Path.Combine(usbRootFolder, "app/data");
                if (!Directory.Exists(oldDataDirectory1))
                    oldDataDirectory1 = Path.Combine(usbFolder, ".data");

                if (Directory.Exists(oldDataDirectory1))
                {
                    SetProgressDetail(Resource.usb_migrate);
                    try {
                        Directory.Move(oldDataDirectory1, usbDataFolder);
                    }
                    catch(Exception ex)
                    {
                        Trace.WriteLine("Error moving old .data folder : " + ex.Message);
                    }
                }
            }

            // Check if database exists to check current user
            if (File.Exists(Path.Combine(usbDataFolder, "shelf.db")))
            {
                DatabaseHelper usbdbHelper = new DatabaseHelper(usbDataFolder);
                String usbUsername = usbdbHelper.app.USBUsername;
                usbdbHelper.Close();
                // A stick holding another user's shelf is refused. Without shelf.db the stick is
                // treated as unclaimed and any user may proceed.
                if (usbUsername != dbHelper.currentUser.username)
                {
                    MessageBox.Show(String.Format(Resource.usb_usercheck_fail, usbUsername, Config.Title), Resource.usb_usercheck_fail_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                    return;
                }
            }

            // Locks the selection so the drive fields stay fixed while doAction runs.
            deviceList.Enabled = false;
            ActionBtn.Enabled = false;
            ProgressDetail.Visible = true;

            doAction();
        }

        protected virtual void doAction()
        {
        }

        private void UpdateProgress()
        {
            actionProgress.PerformStep();
        }

        protected ProgressBar GetProgressBar()
        {
            return actionProgress;
        }

        protected void SetProgressDetail(string detail)
        {
            // Exceptions from Invoke, such as when the form's handle is already destroyed, are
            // swallowed.
            try
            {
                progressDetail = detail;
                this.Invoke(this.setProgressDetailDelegate);
            } catch(Exception) {}
        }

        private void UpdateProgressDetail()
        {
            ProgressDetail.Text = progressDetail;
        }

        /// <summary>
        /// Returns how many files the application copy needs, or 0 when the stick's jdpversion
        /// matches ProductVersion once line breaks are removed.
        /// </summary>
        protected int NeedToCopyApp()
        {
            int result = 0;
            bool needCopy = true;

            if (File.Exists(Path.Combine(usbFolder, "jdpversion")))
            {
                string usbVersion = File.ReadAllText(Path.Combine(usbFolder, "jdpversion"));
                usbVersion = usbVersion.Replace("\n", "");
                usbVersion = usbVersion.Replace("\r", "");
                if (usbVersion == Application.ProductVersion)
                {
                    needCopy = false;
                }
            }

            string exePath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString();
            if (needCopy)
            {
                result = Directory.GetFiles(exePath, "*.*", SearchOption.AllDirectories).Count();
            }

            return result;
        }

        /// <summary>
        /// Returns the file count of the book's epub folder, or 0 when both databases hold the book
        /// with the same download_date. A book missing on either side forces the copy.
        /// </summary>
        protected int NeedToCopyBook(DatabaseHelper db)
        {
            int result = 0;

            BookVO Usbbook = dbHelper.books.loadBook(bookId);
            BookVO hdBook = db.books.loadBook(bookId);
            bool needCopy = (Usbbook == null || hdBook == null || Usbbook.download_date != hdBook.download_date);
            string epubFolder = Path.Combine(PathHelper.GetEpubsRootFolder(), "epubs/" + bookId);
            if (needCopy)
            {
                result = Directory.GetFiles(epubFolder, "*.*", SearchOption.AllDirectories).Count();
            }

            return result;
        }

        /// <summary>
        /// Recursive copy that adds one progress step per file. It stops at the first failure by
        /// setting error and throws only when the source folder is missing.
        /// </summary>
        protected void DirectoryCopy(string sourceDirName, string destDirName)
        {
            if (canceled || error) return;

            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            DirectoryInfo[] dirs = dir.GetDirectories();
            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the file contents of the directory to copy.
            FileInfo[] files = dir.GetFiles();

            foreach (FileInfo file in files)
            {
                // Create the path to the new copy of the file.
                string temppath = Path.Combine(destDirName, file.Name);

                // Copy the file.
                try
                {
                    file.CopyTo(temppath, true);
                    FileInfo targetFile = new FileInfo(temppath);
                    if (targetFile.Exists)
                    {
                        // Clears read-only or hidden attributes taken from the source, because
                        // overwriting a read-only target with CopyTo would fail next time.
                        File.SetAttributes(temppath, FileAttributes.Normal);
                    }

                    // A size mismatch gets one delete-and-retry. A second mismatch sets error.
                    if (targetFile.Exists && file.Length != targetFile.Length)
                    {
                        Trace.WriteLine("USB copy error : file not fully copied !");
                        Trace.WriteLine("source = " + file.FullName + " - " + file.Length);
                        Trace.WriteLine("target = " + targetFile.FullName + " - " + targetFile.Length);

                        if (targetFile.Exists)
                            targetFile.Delete();
                        file.CopyTo(temppath, true);
                        FileInfo targetRetryFile = new FileInfo(temppath);
                        if (targetRetryFile.Exists && file.Length != targetRetryFile.Length)
                        {
                            Trace.WriteLine("USB copy error retry : file not fully copied !");
                            Trace.WriteLine("source = " + file.FullName + " - " + file.Length);
                            Trace.WriteLine("target = " + targetRetryFile.FullName + " - " + targetRetryFile.Length);

                            error = true;
                            return;
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("USB copy exception !! ");
                    Trace.WriteLine("source : " + file.FullName + " -- target : " + temppath);
                    Trace.WriteLine(e.Message);
                    error = true;
                    return;
                }

                // Checked again because Cancel can be pressed while a file is being copied.
                if (canceled || error) return;
                // Invoke blocks until the UI thread has performed the step.
                this.Invoke(this.updateProgressDelegate);
            }

            foreach (DirectoryInfo subdir in dirs)
            {
                string temppath = Path.Combine(destDirName, subdir.Name);
                // Subfolders are copied after this folder's files, depth first.
                DirectoryCopy(subdir.FullName, temppath);
            }
        }

        protected void CopyAndUpdateUSBApp()
        {
            // Removed first, so an interrupted copy leaves no version marker and NeedToCopyApp
            // asks for a full copy next time.
            string usbjdpversion = Path.Combine(usbFolder, "jdpversion");
            try
            {
                if (File.Exists(usbjdpversion))
                {
                    File.Delete(usbjdpversion);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("USB copy : error removing jdpversion file : " + e.ToString());
            }

            string exePath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString();

            DirectoryCopy(exePath, usbFolder);

            if (canceled || error) return;

            // The executable is looked for one folder above the running assembly and copied to the
            // stick root only if present.
            string debugFolder = Directory.GetParent(exePath).ToString();

            string jdpExe = Path.Combine(debugFolder, AppDomain.CurrentDomain.FriendlyName);
            if (File.Exists(jdpExe))
            {
                File.Copy(jdpExe, Path.Combine(usbRootFolder, AppDomain.CurrentDomain.FriendlyName), true);
            }

            // Flag USB environment in config 
            string usbConfigFile = Path.Combine(usbFolder, AppDomain.CurrentDomain.FriendlyName + ".config");
            // Throws if the copied config file is missing.
            string usbConfigFilecontent = File.ReadAllText(usbConfigFile);
            // $1 keeps the original whitespace between the tags. Only a False value matches, so a
            // config already set to True is left unchanged.
            string pattern = @"<setting name=""ModeUSB"" serializeAs=""String"">([\r\n\s]*)<value>False</value>";
            string replaceby = @"<setting name=""ModeUSB"" serializeAs=""String"">$1<value>True</value>";
            Regex rgx = new Regex(pattern);
            usbConfigFilecontent = rgx.Replace(usbConfigFilecontent, replaceby);
            File.WriteAllText(usbConfigFile, usbConfigFilecontent);

            // Written last, only after every step above has completed.
            File.WriteAllText(usbjdpversion, Application.ProductVersion);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            deviceList = new ListView();
            actionProgress = new ProgressBar();
            CancelBtn = new Button();
            ActionBtn = new Button();
            IntroLabel = new Label();
            bookTitle = new Label();
            ProgressDetail = new Label();
            DetailPanel = new Panel();
            NumberCopy = new Label();
            NeededSpace = new Label();
            DetailPanel.SuspendLayout();
            SuspendLayout();
            // 
            // deviceList
            // 
            deviceList.Anchor = AnchorStyles.None;
            deviceList.FullRowSelect = true;
            deviceList.Location = new Point(5, 98);
            deviceList.MultiSelect = false;
            deviceList.Name = "deviceList";
            deviceList.Size = new Size(375, 136);
            deviceList.TabIndex = 0;
            deviceList.UseCompatibleStateImageBehavior = false;
            deviceList.View = View.Details;
            // 
            // actionProgress
            // 
            actionProgress.Anchor = AnchorStyles.None;
            actionProgress.Location = new Point(5, 240);
            actionProgress.Name = "actionProgress";
            actionProgress.Size = new Size(375, 20);
            actionProgress.TabIndex = 1;
            // 
            // CancelBtn
            // 
            CancelBtn.Anchor = AnchorStyles.None;
            CancelBtn.Location = new Point(5, 293);
            CancelBtn.Name = "CancelBtn";
            CancelBtn.Size = new Size(75, 23);
            CancelBtn.TabIndex = 3;
            CancelBtn.Text = "Cancel";
            CancelBtn.UseVisualStyleBackColor = true;
            CancelBtn.Click += CancelBtn_Click;
            // 
            // ActionBtn
            // 
            ActionBtn.Anchor = AnchorStyles.Right;
            ActionBtn.AutoSize = true;
            ActionBtn.Enabled = false;
            ActionBtn.Location = new Point(305, 293);
            ActionBtn.Name = "ActionBtn";
            ActionBtn.Size = new Size(75, 23);
            ActionBtn.TabIndex = 4;
            ActionBtn.Text = "Copy";
            ActionBtn.UseVisualStyleBackColor = true;
            ActionBtn.Click += ActionBtn_Click;
            // 
            // IntroLabel
            // 
            IntroLabel.Anchor = AnchorStyles.None;
            IntroLabel.Location = new Point(5, 78);
            IntroLabel.Name = "IntroLabel";
            IntroLabel.Size = new Size(375, 13);
            IntroLabel.TabIndex = 5;
            IntroLabel.Text = "Select your USB stick :";
            // 
            // bookTitle
            // 
            bookTitle.AutoEllipsis = true;
            bookTitle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            bookTitle.Location = new Point(5, 11);
            bookTitle.MaximumSize = new Size(375, 15);
            bookTitle.Name = "bookTitle";
            bookTitle.Size = new Size(375, 15);
            bookTitle.TabIndex = 6;
            bookTitle.Text = "BookTitle";
            bookTitle.TextAlign = ContentAlignment.TopCenter;
            // 
            // ProgressDetail
            // 
            ProgressDetail.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            ProgressDetail.AutoSize = true;
            ProgressDetail.Location = new Point(5, 263);
            ProgressDetail.Name = "ProgressDetail";
            ProgressDetail.Size = new Size(0, 13);
            ProgressDetail.TabIndex = 7;
            ProgressDetail.Visible = false;
            // 
            // DetailPanel
            // 
            DetailPanel.Controls.Add(NumberCopy);
            DetailPanel.Controls.Add(NeededSpace);
            DetailPanel.Location = new Point(5, 39);
            DetailPanel.Name = "DetailPanel";
            DetailPanel.Size = new Size(375, 38);
            DetailPanel.TabIndex = 10;
            DetailPanel.Visible = false;
            // 
            // NumberCopy
            // 
            NumberCopy.AutoSize = true;
            NumberCopy.Location = new Point(0, 0);
            NumberCopy.Name = "NumberCopy";
            NumberCopy.Size = new Size(0, 13);
            NumberCopy.TabIndex = 11;
            // 
            // NeededSpace
            // 
            NeededSpace.AutoSize = true;
            NeededSpace.Location = new Point(0, 20);
            NeededSpace.Name = "NeededSpace";
            NeededSpace.Size = new Size(0, 13);
            NeededSpace.TabIndex = 10;
            // 
            // USBDialog
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(384, 286);
            ControlBox = false;
            Controls.Add(ProgressDetail);
            Controls.Add(bookTitle);
            Controls.Add(IntroLabel);
            Controls.Add(ActionBtn);
            Controls.Add(CancelBtn);
            Controls.Add(actionProgress);
            Controls.Add(deviceList);
            Controls.Add(DetailPanel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MinimumSize = new Size(387, 325);
            Name = "USBDialog";
            StartPosition = FormStartPosition.CenterParent;
            Text = "CopyUSB";
            DetailPanel.ResumeLayout(false);
            DetailPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion
    }
}
