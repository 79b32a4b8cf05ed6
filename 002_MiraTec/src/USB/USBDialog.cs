using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MiraTec.Model.VO;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;
using MiraTec.Locale;
using System.Threading;

namespace MiraTec.USB
{
    public class USBDialog : Form
    {
        protected DatabaseHelper dbHelper;

        protected string bookId;
        protected BookVO book;

        protected string usbRootFolder;
        protected string usbFolder;
        protected string usbDataFolder;
        protected string usbDrive;
        protected int usbFreeSpace;

        protected bool canceled;
        protected bool error;
        protected UpdateProgressDelegate updateProgressDelegate;

        private string progressDetail;
        private SetProgressDetailDelegate setProgressDetailDelegate;

        private delegate void SetProgressDetailDelegate();
        protected delegate void UpdateProgressDelegate();

        public USBDialog(DatabaseHelper db, string bId, string actionLabel)
        {
            Trace.WriteLine("USBDialog - The current UI culture is : " + Thread.CurrentThread.CurrentUICulture.Name);
            if (Config.Language != "")
            {
                Trace.WriteLine("USBDialog - Setting language : " + Config.Language);

                Thread.CurrentThread.CurrentCulture = new CultureInfo(Config.Language);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Config.Language);
                Trace.WriteLine("USBDialog - The current UI culture is : " + Thread.CurrentThread.CurrentUICulture.Name);
            }
            this.dbHelper = db;
            this.bookId = bId;
            // The book must belong to the current user, since its title is read without a null
            // check.
            this.book = db.currentUser.getBook(bookId);

            this.updateProgressDelegate = new UpdateProgressDelegate(UpdateProgress);
            this.setProgressDetailDelegate = new SetProgressDetailDelegate(UpdateProgressDetail);

            InitializeComponent();

            // With Minimum 1 and Step 1, each PerformStep moves the bar by one unit until Maximum.
            this.actionProgress.Minimum = 1;
            this.actionProgress.Maximum = 100;
            this.actionProgress.Value = 1;
            this.actionProgress.Step = 1;

            this.bookTitle.Text = book.title;
            this.IntroLabel.Text = Resource.usb_select_stick;
            this.ActionBtn.Text = actionLabel;
            this.CancelBtn.Text = Resource.cancel;

            deviceList.Columns.Add(Resource.usb_device_name, 200);
            deviceList.Columns.Add(Resource.usb_device_drive, -2);
            deviceList.Columns.Add(Resource.usb_device_space, -2);

            deviceList.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(DeviceSelectionChanged);
            UpdateDevicesList();
        }

        private void UpdateDevicesList()
        {
            DriveInfo[] drives = DriveInfo.GetDrives();

            foreach (DriveInfo d in drives)
            {
                // A drive that is not ready is skipped before VolumeLabel is read, since reading
                // it would throw.
                if (d.IsReady == true)
                {
                    if (d.DriveType == DriveType.Removable)
                    {
                        // Free space is shown in megabytes. For example 2147483648 free bytes
                        // gives "2048 Mo". Item 129 parses this text back.
                        ListViewItem item = new ListViewItem(new string[] { d.VolumeLabel, d.Name, (d.TotalFreeSpace / 1024 / 1024) + " Mo", null });
                        deviceList.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the detail panel, hidden by default, with the given counts.
        /// </summary>
        protected void UpdateDetails(string numberCopy, string neededSpace)
        {
            DetailPanel.Visible = true;
            NumberCopy.Text = numberCopy;
            NeededSpace.Text = neededSpace;
        }

        protected void UpdateNoDetails()
        {
            // Moves the list up into the space left by the hidden detail panel.
            IntroLabel.Location = new Point(5, 38);
            deviceList.Location = new Point(5, 55);
            deviceList.Height = 180;
        }

        private void DeviceSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // The action button is enabled only while a row is selected. With MultiSelect off,
            // SelectedItems[0] is always present in ActionBtn_Click.
            ActionBtn.Enabled = e.IsSelected;
        }

        //CANCEL
        private void CancelBtn_Click(object sender, EventArgs e)
        {
            // DirectoryCopy reads this flag between files to stop a copy in progress.
            canceled = true;
            Close();
        }

        // ACTION
        private void ActionBtn_Click(object sender, EventArgs e)
        {
            usbDrive = deviceList.SelectedItems[0].SubItems[1].Text;
            // Strips the last three characters, the " Mo" suffix added when the list was filled,
            // before parsing. For example "2048 Mo" becomes 2048.
            usbFreeSpace = int.Parse(deviceList.SelectedItems[0].SubItems[2].Text.Substring(0, deviceList.SelectedItems[0].SubItems[2].Text.Length - 3));

            // récupération des infos usb
            usbRootFolder = Path.Combine(usbDrive, Config.USBFolder);
            usbFolder = Path.Combine(usbRootFolder, ".app");
            try
            {
                // Failure to create or hide the folder is only logged. Later steps still use this
                // path.
                Directory.CreateDirectory(usbFolder).Attributes |= FileAttributes.Hidden;
            }
            catch (Exception e2)
            {
                Trace.WriteLine("Error creating usb app folder : " + e2.Message);
            }

            // traitement nouvelle clé USB (migration .app -> app ; .data/* -> data/*/.data/*)
            usbDataFolder = usbRootFolder + "/.data";
            // Migration runs only when root/.data is missing. It tries root/app/data first, then
            // .app/.data, and moves the first one found. A failed move is only logged, and the
            // dialog carries on.
            if (!Directory.Exists(usbDataFolder))
            {
                String migrationOldDataFolder = Path.Combine(usbRootFolder, "app/data");
                if (!Directory.Exists(migrationOldDataFolder))
                {
                    migrationOldDataFolder = Path.Combine(usbFolder, ".data");
                }

                if (Directory.Exists(migrationOldDataFolder))
                {
                    SetProgressDetail(Resource.usb_migrate);
                    try
                    {
                        // deplace data dans - 'root usb folder'/.data
                        Directory.Move(migrationOldDataFolder, usbDataFolder);
                    }
                    catch (Exception e3)
                    {
                        Trace.WriteLine("Error moving old .data folder : " + e3.Message);
                    }
                }
            }

            // The drive database is opened, synced and closed before the usernames are compared.
            // On a mismatch the dialog closes and nothing is copied.
            if (File.Exists(Path.Combine(usbDataFolder, "shelf.db")))
            {
                DatabaseHelper dbOther = new DatabaseHelper(usbDataFolder);
                dbOther.usersBooks.synchroUSBOfflineMode(dbHelper);
                string usbUsername = dbOther.app.USBUsername;
                dbOther.Close();

                if (usbUsername != dbHelper.currentUser.username)
                {
                    MessageBox.Show(string.Format(Resource.usb_usercheck_fail, usbUsername, Config.Title), Resource.usb_usercheck_fail_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                    return;
                }
            }

            // block controls
            deviceList.Enabled = false;
            ActionBtn.Enabled = false;
            ProgressDetail.Visible = true;

            doAction();
        }

        /// <summary>
        /// Hook for subclasses, called after the drive folders are prepared and the controls are
        /// locked.
        /// </summary>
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
            try {
                this.progressDetail = detail;
                // Exceptions from Invoke are ignored, so a detail update after the form is gone
                // does nothing.
                this.Invoke(this.setProgressDetailDelegate);
            } catch(Exception) { }
        }

        private void UpdateProgressDetail()
        {
            ProgressDetail.Text = this.progressDetail;
        }

        protected int NeedToCopyApp()
        {
            Int32 fileNumber = 0;
            bool toCopy = true;
            // A version file matching the running ProductVersion, ignoring line breaks, means the
            // app is already current and the count is 0.
            if (File.Exists(Path.Combine(usbFolder, "jdpversion")) &&
                File.ReadAllText(Path.Combine(usbFolder, "jdpversion")).Replace("\n", "").Replace("\r", "") == Application.ProductVersion)
            {
                toCopy = false;
            }

            // The app folder is the directory containing the executing assembly, and every file
            // under it is counted.
            string sourceDir = Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString();
            if (toCopy)
            {
                fileNumber = Directory.GetFiles(sourceDir, "*.*", SearchOption.AllDirectories).Count<String>();
            }
            return fileNumber;
        }

        protected int NeedToCopyBook(DatabaseHelper db)
        {
            Int32 fileNumber = 0;

            // Ecrasement du livre, si :
            // - pas de livre dans le bookshelf (installé vià clé USB sur poste qui n'a jamais fait gardevel)
            // - date de maj ne matchent pas
            BookVO bookOrigin = dbHelper.books.loadBook(bookId);
            BookVO bookTarget = db.books.loadBook(bookId);
            // The book is recopied whenever either database lacks it or the download dates differ.
            Boolean isUpdate = bookOrigin == null || bookTarget == null || bookOrigin.download_date != bookTarget.download_date;

            // calcul compteur progress
            String sourceBookEpubFolder = Path.Combine(PathHelper.GetEpubsRootFolder(), "epubs/" + bookId);
            if (isUpdate)
            {
                fileNumber = Directory.GetFiles(sourceBookEpubFolder, "*.*", SearchOption.AllDirectories).Count<String>();
            }
            return fileNumber;
        }

        // copy recursive of a directory
        protected void DirectoryCopy(string sourceDirName, string destDirName)
        {
            // Checked at each recursion level so that a cancel or an earlier error stops
            // subdirectories too.
            if (canceled || error)
            {
                return;
            }

            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string dest = Path.Combine(destDirName, file.Name);

                try {
                    file.CopyTo(dest, true);

                    // verify file fully copied (for usb because of usb async writing process after file copied)
                    FileInfo finfo = new FileInfo(dest);
                    if (finfo.Exists)
                    {
                        // Attributes are reset to Normal so a read-only flag copied from the
                        // source does not block the next overwrite.
                        File.SetAttributes(dest, FileAttributes.Normal);
                    }
                    // On a size mismatch the target is deleted and copied once more. A second
                    // mismatch sets error and stops the whole copy.
                    if (finfo.Exists && file.Length != finfo.Length)
                    {
                        Trace.WriteLine("USB copy error : file not fully copied !");
                        Trace.WriteLine("source = " + file.FullName + " - " + file.Length);
                        Trace.WriteLine("target = " + finfo.FullName + " - " + finfo.Length);

                        // retry
                        if (finfo.Exists)
                        {
                            finfo.Delete();
                        }
                        file.CopyTo(dest, true);
                        FileInfo finfo2 = new FileInfo(dest);
                        if (finfo2.Exists && file.Length != finfo2.Length)
                        {
                            Trace.WriteLine("USB copy error retry : file not fully copied !");
                            Trace.WriteLine("source = " + file.FullName + " - " + file.Length);
                            Trace.WriteLine("target = " + finfo2.FullName + " - " + finfo2.Length);
                            error = true;
                            return;
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("USB copy exception !! ");
                    Trace.WriteLine("source : " + file.FullName + " -- target : " + dest);
                    Trace.WriteLine(e.Message);
                    error = true;
                    return;
                }
                if (canceled || error)
                {
                    return;
                }
                // The progress bar advances one step per copied file, on the UI thread, through
                // Invoke.
                Invoke(updateProgressDelegate);
            }

            foreach (DirectoryInfo subdir in dirs)
            {
                string temppath = Path.Combine(destDirName, subdir.Name);
                DirectoryCopy(subdir.FullName, temppath);
            }
        }

        protected void CopyAndUpdateUSBApp()
        {
            String jdpversionfile = Path.Combine(usbFolder, "jdpversion");
            // delete jdpversion to allow any interrupted copy to be restarted further on
            try {
                if (File.Exists(jdpversionfile))
                {
                    File.Delete(jdpversionfile);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("USB copy : error removing jdpversion file : " + e.ToString());
            }

            // copy app
            string sourceDir = Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString();
            // Copies the whole app folder into the hidden .app folder on the drive, overwriting
            // existing files.
            DirectoryCopy(sourceDir, usbFolder);
            if (canceled || error)
            {
                return;
            }

            // copy exe
            String sourceExe = Path.Combine(Directory.GetParent(sourceDir).ToString(), AppDomain.CurrentDomain.FriendlyName);
            if (File.Exists(sourceExe))
            {
                File.Copy(sourceExe, Path.Combine(usbRootFolder, AppDomain.CurrentDomain.FriendlyName), true);
            }

            // modifier le config
            string configpath = Path.Combine(usbFolder, AppDomain.CurrentDomain.FriendlyName + ".config");
            string configData = File.ReadAllText(configpath);
            // The captured group keeps whatever whitespace or line break separates the setting tag
            // from its value. A config already set to True, or without this setting, is written
            // back unchanged.
            string regexmodeUSB = "<setting name=\"ModeUSB\" serializeAs=\"String\">([\\r\\n\\s]*)<value>False</value>";
            string replacemodeUSB = "<setting name=\"ModeUSB\" serializeAs=\"String\">$1<value>True</value>";
            Regex r = new Regex(regexmodeUSB);
            configData = r.Replace(configData, replacemodeUSB);
            File.WriteAllText(configpath, configData);

            File.WriteAllText(jdpversionfile, Application.ProductVersion);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.deviceList = new System.Windows.Forms.ListView();
            this.actionProgress = new System.Windows.Forms.ProgressBar();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.ActionBtn = new System.Windows.Forms.Button();
            this.IntroLabel = new System.Windows.Forms.Label();
            this.bookTitle = new System.Windows.Forms.Label();
            this.ProgressDetail = new System.Windows.Forms.Label();
            this.DetailPanel = new System.Windows.Forms.Panel();
            this.NumberCopy = new System.Windows.Forms.Label();
            this.NeededSpace = new System.Windows.Forms.Label();
            this.DetailPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // deviceList
            // 
            this.deviceList.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.deviceList.FullRowSelect = true;
            this.deviceList.Location = new System.Drawing.Point(5, 98);
            this.deviceList.MultiSelect = false;
            this.deviceList.Name = "deviceList";
            this.deviceList.Size = new System.Drawing.Size(375, 136);
            this.deviceList.TabIndex = 0;
            this.deviceList.UseCompatibleStateImageBehavior = false;
            this.deviceList.View = System.Windows.Forms.View.Details;
            // 
            // actionProgress
            // 
            this.actionProgress.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.actionProgress.Location = new System.Drawing.Point(5, 240);
            this.actionProgress.Name = "actionProgress";
            this.actionProgress.Size = new System.Drawing.Size(375, 20);
            this.actionProgress.TabIndex = 1;
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.CancelBtn.Location = new System.Drawing.Point(5, 293);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(75, 23);
            this.CancelBtn.TabIndex = 3;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // ActionBtn
            // 
            this.ActionBtn.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.ActionBtn.AutoSize = true;
            this.ActionBtn.Enabled = false;
            this.ActionBtn.Location = new System.Drawing.Point(305, 293);
            this.ActionBtn.Name = "ActionBtn";
            this.ActionBtn.Size = new System.Drawing.Size(75, 23);
            this.ActionBtn.TabIndex = 4;
            this.ActionBtn.Text = "Copy";
            this.ActionBtn.UseVisualStyleBackColor = true;
            this.ActionBtn.Click += new System.EventHandler(this.ActionBtn_Click);
            // 
            // IntroLabel
            // 
            this.IntroLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.IntroLabel.Location = new System.Drawing.Point(5, 78);
            this.IntroLabel.Name = "IntroLabel";
            this.IntroLabel.Size = new System.Drawing.Size(375, 13);
            this.IntroLabel.TabIndex = 5;
            this.IntroLabel.Text = "Select your USB stick :";
            // 
            // bookTitle
            // 
            this.bookTitle.AutoEllipsis = true;
            this.bookTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bookTitle.Location = new System.Drawing.Point(5, 11);
            this.bookTitle.MaximumSize = new System.Drawing.Size(375, 15);
            this.bookTitle.Name = "bookTitle";
            this.bookTitle.Size = new System.Drawing.Size(375, 15);
            this.bookTitle.TabIndex = 6;
            this.bookTitle.Text = "BookTitle";
            this.bookTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ProgressDetail
            // 
            this.ProgressDetail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ProgressDetail.AutoSize = true;
            this.ProgressDetail.Location = new System.Drawing.Point(5, 263);
            this.ProgressDetail.Name = "ProgressDetail";
            this.ProgressDetail.Size = new System.Drawing.Size(0, 13);
            this.ProgressDetail.TabIndex = 7;
            this.ProgressDetail.Visible = false;
            // 
            // DetailPanel
            // 
            this.DetailPanel.Controls.Add(this.NumberCopy);
            this.DetailPanel.Controls.Add(this.NeededSpace);
            this.DetailPanel.Location = new System.Drawing.Point(5, 39);
            this.DetailPanel.Name = "DetailPanel";
            this.DetailPanel.Size = new System.Drawing.Size(375, 38);
            this.DetailPanel.TabIndex = 10;
            this.DetailPanel.Visible = false;
            // 
            // NumberCopy
            // 
            this.NumberCopy.AutoSize = true;
            this.NumberCopy.Location = new System.Drawing.Point(0, 0);
            this.NumberCopy.Name = "NumberCopy";
            this.NumberCopy.Size = new System.Drawing.Size(0, 13);
            this.NumberCopy.TabIndex = 11;
            // 
            // NeededSpace
            // 
            this.NeededSpace.AutoSize = true;
            this.NeededSpace.Location = new System.Drawing.Point(0, 20);
            this.NeededSpace.Name = "NeededSpace";
            this.NeededSpace.Size = new System.Drawing.Size(0, 13);
            this.NeededSpace.TabIndex = 10;
            // 
            // USBDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(384, 286);
            this.ControlBox = false;
            this.Controls.Add(this.ProgressDetail);
            this.Controls.Add(this.bookTitle);
            this.Controls.Add(this.IntroLabel);
            this.Controls.Add(this.ActionBtn);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.actionProgress);
            this.Controls.Add(this.deviceList);
            this.Controls.Add(this.DetailPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MinimumSize = new System.Drawing.Size(387, 325);
            this.Name = "USBDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CopyUSB";
            this.DetailPanel.ResumeLayout(false);
            this.DetailPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private ListView deviceList;
        private ProgressBar actionProgress;
        private Button CancelBtn;
        private Button ActionBtn;
        private Label IntroLabel;
        private Label bookTitle;
        private Label ProgressDetail;
        private Panel DetailPanel;
        private Label NumberCopy;
        private Label NeededSpace;
    }
}
