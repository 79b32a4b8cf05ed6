/*
 * Shows a small update dialog for a standalone install: it first looks for a newer application
 * package, then for a newer copy of the one book the install is bound to. The constructor picks
 * the first step. On the read-only part it asks UpdateManager about an app update, and the
 * callback UpdateDelegate either offers the update or falls through to LaunchApp; otherwise it
 * goes straight to the book check. An app update downloads a zip to a temp file, extracts it on a
 * BackgroundWorker into the standalone folder and patches the extracted config, and LaunchApp then
 * starts the new executable. A book check queries the user API with the stored token, and when the
 * book is newer it hands the download to DownloadManager, whose callbacks drive the progress bar
 * and finally reload the parent form. The updatingBook flag is the shared state that decides what
 * the Update button and LaunchApp do.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Diagnostics;
using MiraTec.Download;
using System.Timers;
using MiraTec;
using MiraTec.Locale;
using Newtonsoft.Json;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using MiraTec.Model.VO;
using Ionic.Zip;
using MiraTec.ResourceHandler.PubDistrib;
using System.Threading;
using System.Text.RegularExpressions;
using System.Reflection;

namespace MiraTec.Update
{
    public class UpdateStandalone : Form
    {
        /// <summary>
        /// Created per app download and kept so CancelBtn_Click can stop it; null until downloadApp
        /// runs.
        /// </summary>
        private WebClient webClient;
        private BackgroundWorker unzipWorker;
        /// <summary>
        /// Random temp path of the downloaded archive; ExtractAppCompleted deletes it whether
        /// extraction succeeded or not.
        /// </summary>
        private string appZipFilePath;
        private UpdateManager updateManager;
        private DatabaseHelper dbHelper;
        /// <summary>
        /// False during the app update phase and true from the moment CheckBookUpdate runs; it
        /// switches UpdateBtn_Click between app and book download and LaunchApp between closing and
        /// starting another executable.
        /// </summary>
        private Boolean updatingBook;
        /// <summary>
        /// The request and response are shared between CheckBookUpdate and the asynchronous
        /// callback, which reads the request from this field and closes the response in its finally
        /// block.
        /// </summary>
        private HttpWebRequest request;
        private HttpWebResponse response;
        /// <summary>
        /// Book returned by the user API for this install's id; when it is non-null, Cancel deletes
        /// it before reloading.
        /// </summary>
        private BookVO bookToUpdate;
        /// <summary>
        /// Captured before downloadBook creates the epubs folder, so a cancel removes the folder
        /// only when this update created it.
        /// </summary>
        private Boolean epubsFolderExistsBeforeUpdate;
        /// <summary>
        /// Compared with GetWritablePartFreeSpace, which returns megabytes, so the threshold is 500
        /// MB.
        /// </summary>
        private const long miniFreeSpaceForUpdate = 500;
        
        /// <summary>
        /// Started only after the other executable is launched, to force this process to exit.
        /// </summary>
        private System.Timers.Timer timer;

        private IContainer components;
        private Button UpdateBtn;
        private ProgressBar ProgressBar;
        private Button LaterBtn;
        private Label IntroLabel;
        private Label ProgressDetail;
        private Button CancelBtn;
        private TextBox descriptionBox;

        /// <summary>
        /// The parent form is made invisible with Opacity 0 for the whole flow and made visible
        /// again by LaunchApp in the book phase or by ReloadApp.
        /// </summary>
        public UpdateStandalone(UpdateManager manager)
        {
            this.updateManager = manager;
            this.dbHelper = DownloadManager.Instance.databaseHelper;
            this.updateManager.parentForm.Opacity = 0;

            // The culture is set before InitializeComponent so every resource string read
            // afterwards uses the configured language; an empty setting keeps the thread's
            // culture.
            if (Config.Language != "")
            {
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Config.Language);
            }

            InitializeComponent();

            this.Text = Locale.Resource.update_title;
            this.IntroLabel.Text = Locale.Resource.update_check;
            this.ProgressDetail.Text = Locale.Resource.update_download;
            this.LaterBtn.Text = Locale.Resource.update_btn_later;
            this.UpdateBtn.Text = Locale.Resource.update_btn_update;
            this.CancelBtn.Text = Locale.Resource.cancel;

            // on vérifie si un update de l'appli est dispo, sauf si le readOnlyPart est actuellement en cours d'utilisation
            // auquel cas il vaut mieux ne pas faire de màj
            if (!PathHelper.IsStandaloneRunningOnReadOnlyPart())
            {
                CheckBookUpdate();
            }
            else
            {
                // The running assembly's version is the default, but the version file under .app
                // wins when present, because FileCompleted writes the installed package version
                // there.
                var version = Application.ProductVersion;
                var gardevelVersionFile = Path.Combine(PathHelper.GetStandaloneFolder(), ".app/jdpversion");
                if (File.Exists(gardevelVersionFile))
                {
                    version = File.ReadAllText(gardevelVersionFile);
                }
                // Asynchronous; UpdateManager calls UpdateDelegate when the check ends.
                updateManager.CheckAppUpdate(version, UpdateDelegate);
            }
        }

        /// <summary>
        /// With no update needed this continues with LaunchApp while updatingBook is still false;
        /// otherwise it enlarges the window to show the release description and the Later/Update
        /// choice.
        /// </summary>
        public void UpdateDelegate()
        {
            if (!updateManager.needToUpdate)
                LaunchApp();
            else
            {
                ClientSize = new System.Drawing.Size(436, 268);
                IntroLabel.Text = Locale.Resource.update_intro;
                ProgressBar.Visible = true;
                descriptionBox.Visible = true;
                descriptionBox.Text = updateManager.updateData.description;
                LaterBtn.Visible = true;
                UpdateBtn.Visible = true;
                CancelBtn.Visible = false;
            }
        }

        /// <summary>
        /// One button serves both phases, so the bar is reset to 0..100 before either download
        /// starts.
        /// </summary>
        private void UpdateBtn_Click(object sender, EventArgs e)
        {
            UpdateBtn.Visible = false;
            LaterBtn.Visible = false;
            CancelBtn.Visible = true;
            ProgressBar.Visible = true;
            ProgressDetail.Visible = true;
            ProgressBar.Minimum = 0;
            ProgressBar.Maximum = 100;
            ProgressBar.Value = 0;
            if (updatingBook)
                downloadBook();
            else
                downloadApp();
        }

        private void downloadApp()
        {
            // A null result means the storage drive was not found, and then the space check is
            // skipped entirely.
            Int64? freeSpace = GetWritablePartFreeSpace();
            // For example, 300 MB free is below 500, so the user is warned and the app starts
            // without updating.
            if (freeSpace != null && freeSpace<miniFreeSpaceForUpdate)
            {
                MessageBox.Show(string.Format(Resource.update_standalone_space_error,Resource.update_standalone_app,miniFreeSpaceForUpdate), Locale.Resource.update_title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                LaunchApp();
                return;
            }

            webClient = new WebClient();
            webClient.DownloadFileCompleted += FileCompleted;
            webClient.DownloadProgressChanged += DownloadProgress;
            // Keeps drawing random names until one does not already exist in the temp folder.
            appZipFilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            while (File.Exists(appZipFilePath))
            {
                appZipFilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            }
            // The zip is taken from the same folder as update.json: everything from "update.json"
            // onward is cut off and the package name appended, so "base/update.json" with
            // "pkg.zip" gives "base/pkg.zip".
            var urlZipFile = Config.UpdateURL.Remove(Config.UpdateURL.IndexOf("update.json"))+updateManager.updateData.filenameZip;
            webClient.DownloadFileAsync(new Uri(urlZipFile), appZipFilePath);
        }

        /// <summary>
        /// A failed download shows an error and continues; a cancelled one does nothing here
        /// because CancelBtn_Click has already moved on; a successful one starts extraction.
        /// </summary>
        private void FileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null && !e.Cancelled)
            {
                MessageBox.Show(String.Format(Locale.Resource.update_app_error, Config.Title), Locale.Resource.update_title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                LaunchApp();
            }
            else if (!e.Cancelled)
            {
                ProgressDetail.Text = Locale.Resource.update_install;
                CancelBtn.Enabled = false;

                // The version file is removed before extracting and rewritten only as the worker's
                // last step; LaunchApp starts the new executable only when this file exists, so an
                // interrupted or failed install falls back to the book check.
                var versionFile = Path.Combine(PathHelper.GetStandaloneFolder(), ".app/jdpversion");
                try
                {
                    if (File.Exists(versionFile)) File.Delete(versionFile);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Standalone update : error removing jdpversion file : "+ex.ToString());
                }

                unzipWorker = new BackgroundWorker();
                unzipWorker.RunWorkerCompleted += ExtractAppCompleted;
                unzipWorker.WorkerReportsProgress = true;
                unzipWorker.ProgressChanged += ExtractProgress;
                unzipWorker.WorkerSupportsCancellation = true;
                // Runs off the UI thread, so it touches no controls and reports through
                // ReportProgress; any exception reaches ExtractAppCompleted as e.Error.
                unzipWorker.DoWork += delegate (object o, DoWorkEventArgs ev)
                {
                    using (ZipFile zip = ZipFile.Read(appZipFilePath))
                    {
                        int cpt = 0;
                        foreach (ZipEntry ent in zip)
                        {
                            // Cancelling stops after the current entry and skips the config,
                            // protection and version steps, leaving the version file absent.
                            if (unzipWorker.CancellationPending)
                            {
                                return;
                            }
                            else
                            {
                                // Progress is reported before each entry is extracted, so with 4
                                // entries it reports 0, 25, 50 and 75.
                                unzipWorker.ReportProgress(100 * cpt / zip.Count);
                                cpt++;
                                ent.Extract(PathHelper.GetStandaloneFolder(), ExtractExistingFileAction.OverwriteSilently);
                            }
                        }
                    }

                    // update config.xml values
                    var thisAppFullPath = Assembly.GetExecutingAssembly().Location;
                    // The config to patch is named after this executable and lives under .app in
                    // the standalone folder.
                    var thisAppName = Path.GetFileNameWithoutExtension(thisAppFullPath);
                    var configFile = Path.Combine(PathHelper.GetStandaloneFolder(), ".app/" + thisAppName + ".exe.config");
                    var configContent = File.ReadAllText(configFile);

                    // ModeStandalone = True
                    var regexPattern = "<setting name=\"ModeStandalone\" serializeAs=\"String\">([\\r\\n\\s]*)<value>False</value>";
                    // $1 keeps whatever whitespace separated the tags; the pattern matches only
                    // the value False, so a setting already True is left untouched.
                    var replacementPattern = "<setting name=\"ModeStandalone\" serializeAs=\"String\">$1<value>True</value>";
                    Regex rgx = new Regex(regexPattern);
                    configContent = rgx.Replace(configContent, replacementPattern);

                    // StandaloneId = id
                    regexPattern = "<setting name=\"StandaloneId\" serializeAs=\"String\">([\\r\\n\\s]*)<value>Default</value>";
                    // This instance's id is copied into the new config only where the extracted
                    // value is still Default.
                    replacementPattern = "<setting name=\"StandaloneId\" serializeAs=\"String\">$1<value>" + Properties.Settings.Default.StandaloneId + "</value>";
                    rgx = new Regex(regexPattern);
                    configContent = rgx.Replace(configContent, replacementPattern);

                    // Storage = label
                    regexPattern = "<setting name=\"Storage\" serializeAs=\"String\">([\\r\\n\\s]*)<value>Default</value>";
                    // Same replacement for the storage label, which GetWritablePartFreeSpace later
                    // uses to find the drive.
                    replacementPattern = "<setting name=\"Storage\" serializeAs=\"String\">$1<value>" + Properties.Settings.Default.Storage + "</value>";
                    rgx = new Regex(regexPattern);
                    configContent = rgx.Replace(configContent, replacementPattern);

                    Trace.WriteLine("Update standalone app : updated config Content : " + configContent);
                    File.WriteAllText(configFile, configContent);

                    // update readOnlyPart if necessary
                    var readOnlyPartFile = Path.Combine(PathHelper.GetStandaloneFolder(), ".readOnlyPart");
                    // An existing marker has its attributes reset to Normal; otherwise one is
                    // created holding the volume label of the drive this executable runs from.
                    if (File.Exists(readOnlyPartFile))
                    {
                        File.SetAttributes(readOnlyPartFile, FileAttributes.Normal);
                    }
                    else
                    {
                        // GetPathRoot returns a root such as "E:\", the same form as
                        // DriveInfo.Name, so the two compare directly.
                        var appFileDrive = Path.GetPathRoot(Assembly.GetExecutingAssembly().Location);
                        foreach (DriveInfo d in DriveInfo.GetDrives())
                        {
                            if (d.IsReady && d.Name == appFileDrive)
                            {
                                File.WriteAllText(readOnlyPartFile, d.VolumeLabel);
                                break;
                            }
                        }
                    }

                    // update protection files if necessary
                    var protectedAppFilesFolder = Directory.GetParent(thisAppFullPath).FullName;
                    // The protection files are looked for beside this executable, and the registry
                    // file name uses the first eight characters of the app name in upper case.
                    var registryFile = Path.Combine(protectedAppFilesFolder, thisAppName.Substring(0, 8).ToUpper() + ".QZ_");
                    var keyFile = Path.Combine(protectedAppFilesFolder, thisAppName + ".W_X");
                    // When both exist, the extracted exe and config are renamed to .bin and
                    // .bin.config and this folder's exe and two protection files are copied into
                    // .app; old .bin files are deleted first because File.Move fails when the
                    // target exists.
                    if (File.Exists(registryFile) && File.Exists(keyFile))
                    {
                        Trace.WriteLine("Update standalone app : Copying protection files ...");
                        var standalonApptFolder = Path.Combine(PathHelper.GetStandaloneFolder(), ".app");
                        var binFile = Path.Combine(standalonApptFolder, thisAppName + ".bin");
                        if (File.Exists(binFile)) File.Delete(binFile);
                        File.Move(Path.Combine(standalonApptFolder, thisAppName + ".exe"), binFile);
                        var binConfigFile = Path.Combine(standalonApptFolder, thisAppName + ".bin.config");
                        if (File.Exists(binConfigFile)) File.Delete(binConfigFile);
                        File.Move(Path.Combine(standalonApptFolder, thisAppName + ".exe.config"), binConfigFile);
                        File.Copy(Path.Combine(protectedAppFilesFolder, thisAppName + ".exe"), Path.Combine(standalonApptFolder, thisAppName + ".exe"), true);
                        File.Copy(registryFile, Path.Combine(standalonApptFolder, thisAppName.Substring(0, 8).ToUpper() + ".QZ_"), true);
                        File.Copy(keyFile, Path.Combine(standalonApptFolder, thisAppName +".W_X"), true);
                    }

                    // update version
                    File.WriteAllText(versionFile, updateManager.updateData.version);
                    
                };
                // Completion is raised back on the UI thread, where ExtractAppCompleted can show
                // messages.
                unzipWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Errors are reported but do not stop the flow: the archive is removed and LaunchApp runs
        /// in every case, cancellation included.
        /// </summary>
        private void ExtractAppCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Trace.WriteLine("Error updating standalone app = " + e.Error.ToString());
                MessageBox.Show(String.Format(Locale.Resource.update_app_error, Config.Title), Locale.Resource.update_title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            try
            {
                if (File.Exists(appZipFilePath)) File.Delete(appZipFilePath);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Standalone update : error removing downloaded archive : " + ex.ToString());
            }

            LaunchApp();
        }

        private void DownloadProgress(object sender, DownloadProgressChangedEventArgs e)
        {
            // The download fills the first half of the bar, so 60% downloaded shows 30.
            ProgressBar.Value = e.ProgressPercentage / 2;
        }

        private void ExtractProgress(object sender, ProgressChangedEventArgs e)
        {
            // Extraction fills the second half, so 50% extracted shows 75.
            ProgressBar.Value = 50+e.ProgressPercentage/2;
        }

        private void LaterBtn_Click(object sender, EventArgs e)
        {
            LaunchApp();
        }

        /// <summary>
        /// Stops whichever asynchronous operation exists; when a book was selected, it is deleted
        /// and the app reloaded, removing the epubs folder only if this update created it.
        /// </summary>
        private void CancelBtn_Click(object sender, EventArgs e)
        {
            if (webClient!=null)
                webClient.CancelAsync();
            if (unzipWorker!=null)
                unzipWorker.CancelAsync();
            if (bookToUpdate != null)
            {
                DownloadManager.Instance.deleteBook(bookToUpdate, null);
                RelaunchApp(!epubsFolderExistsBeforeUpdate);
            }
            LaunchApp();
        }

        /// <summary>
        /// In the book phase this closes the dialog and shows the parent; in the app phase it
        /// either hands over to the executable in the standalone folder or moves on to the book
        /// check.
        /// </summary>
        private void LaunchApp()
        {
            Trace.WriteLine("Standalone update : launch app");
            if (updatingBook)
            {
                this.Close();
                this.updateManager.parentForm.Opacity = 1.0;
            }
            else
            {
				var gardevelVersionFile = Path.Combine(PathHelper.GetStandaloneFolder(), ".app/jdpversion");

                var thisAppFullPath = Assembly.GetExecutingAssembly().Location;
                var thisAppName = Path.GetFileNameWithoutExtension(thisAppFullPath);
                var otherGuiFile = Path.Combine(PathHelper.GetStandaloneFolder(), thisAppName + ".exe");
                // Both files must exist: the version file is only present after a complete
                // extraction or from an earlier install.
                if (File.Exists(otherGuiFile) && File.Exists(gardevelVersionFile))
                {
                    Trace.WriteLine("Standalone update : launch other app : " + otherGuiFile);
                    var process = new Process();
                    process.StartInfo = new ProcessStartInfo(otherGuiFile);
                    process.StartInfo.WorkingDirectory = PathHelper.GetStandaloneFolder();
                    process.Start();
                    Trace.WriteLine("Standalone update : before exit");
                    this.Close();

                    // The 20 000 ms timer gives this process 20 seconds after closing before it is
                    // forced to exit.
                    timer = new System.Timers.Timer(20000);
                    timer.Elapsed += new ElapsedEventHandler(OnKillTimedEvent);
                    timer.Start();
                }
                else
                {
                    CheckBookUpdate();
                }
            }
        }

        // kill the process if closing GARDEVEL_k.exe is too long ...
        private void OnKillTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Elapsed fires on a thread-pool thread; stopping first keeps it from firing again
            // before Application.Exit ends the message loops.
            timer.Stop();
            Application.Exit();
        }

        /// <summary>
        /// updatingBook is set first so any later LaunchApp takes the close branch; the window
        /// shrinks to a waiting state with only Cancel shown.
        /// </summary>
        private void CheckBookUpdate()
        {
            this.updatingBook = true;
            ClientSize = new System.Drawing.Size(436, 78);
            this.Text = Locale.Resource.update_book_title;
            IntroLabel.Text = Locale.Resource.update_check;
            ProgressBar.Visible = false;
            ProgressDetail.Visible = false;
            descriptionBox.Visible = false;
            LaterBtn.Visible = false;
            UpdateBtn.Visible = false;
            CancelBtn.Visible = true;

            RequestState myRequestState = new RequestState();

            // start the asynchronous request
            this.request = (HttpWebRequest)WebRequest.Create(Config.PubDistribURL + "/api/1.7/user");
            myRequestState.Request = request;

            request.Method = "GET";
            request.Accept = "application/json";
            request.ContentType = "application/json";
            request.KeepAlive = true;
            request.Headers.Add("X-Requested-With", "XMLHttpRequest");

            // get the user token
            string token = dbHelper.preferences.loadPreference("last_user_auth_token");
            // The preference is stored JSON-encoded, so it is decoded to get the raw token; with
            // no usable token the check is skipped and the app starts.
            token = JsonConvert.DeserializeObject<string>(token);
            if (token == null)
            {
                LaunchApp();
                return;
            }
            request.Headers.Add("Authorization", token);

            // The callback state is null; HttpRequestCallBack reads the request from the field
            // instead.
            IAsyncResult result = (IAsyncResult)request.BeginGetResponse(new AsyncCallback(HttpRequestCallBack), null);

            // use a wait handle to manage timeout
            ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, new WaitOrTimerCallback(RequestTimeoutCallback), myRequestState, 45 * 1000, true);
        }

        private void RequestTimeoutCallback(object state, bool timedout)
        {
            if (timedout)
            {
                Trace.WriteLine("Standalone check book update : Request timeout");
                RequestState reqState = (RequestState)state;
                if (reqState != null && reqState.Request != null) reqState.Request.Abort();
                else this.Invoke(new UpdateBookDelegate(LaunchApp));
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so UI work goes through Invoke; any failure leaves
        /// newUpdate false and the finally block proceeds to LaunchApp.
        /// </summary>
        private void HttpRequestCallBack(IAsyncResult result)
        {
            var newUpdate = false;
            try
            {
                this.response = request.EndGetResponse(result) as HttpWebResponse;
                // A response with any other content type is not parsed and counts as no update.
                if (response.ContentType == "application/json")
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        var reader = new StreamReader(responseStream);
                        var user = JsonConvert.DeserializeObject<UserVO>(reader.ReadToEnd());
                        bookToUpdate = user.getBook(Properties.Settings.Default.StandaloneId);
                        var bookCurrent = dbHelper.books.loadBook(Properties.Settings.Default.StandaloneId);
                        // The local URL prefix and cover are kept over the API values, so the new
                        // download uses the same locations as the installed book.
                        if (bookToUpdate != null && bookCurrent != null)
                        {
                            bookToUpdate.url_prefix = bookCurrent.url_prefix;
                            bookToUpdate.url_cover = bookCurrent.url_cover;
                        }
                        // An update exists only when the server's updated_at is later than the
                        // local download_date; a book missing on either side means no update.
                        newUpdate = bookToUpdate != null && bookCurrent != null && Convert.ToDateTime(bookToUpdate.updated_at) > Convert.ToDateTime(bookCurrent.download_date);
                    }
                }
            }
            catch (WebException e)
            {
                Trace.WriteLine("WebException raised!");
                Trace.WriteLine(e.Message);

                // A protocol error carries a response with its status code, which is logged and
                // then closed in finally.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    response = (HttpWebResponse)e.Response;
                    Trace.WriteLine("Errorcode: " + (int)response.StatusCode);
                }
                else
                {
                    Trace.WriteLine("Error: " + e.Status);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception raised!");
                Trace.WriteLine("Source : " + e.Source);
                Trace.WriteLine("Message : " + e.Message);
            }
            finally
            {
                if (response != null)
                    response.Close();
                if (newUpdate)
                    this.Invoke(new UpdateBookDelegate(askToDownloadBook));
                else
                    this.Invoke(new UpdateBookDelegate(LaunchApp));
            }
        }

        /// <summary>
        /// Offers the choice; because updatingBook is already true, Update leads to downloadBook
        /// and Later to closing the dialog.
        /// </summary>
        private void askToDownloadBook()
        {
            ClientSize = new System.Drawing.Size(436, 100);
            IntroLabel.Text = Locale.Resource.update_book_intro;
            LaterBtn.Visible = true;
            UpdateBtn.Visible = true;
            CancelBtn.Visible = false;
        }

        private void downloadBook()
        {
            var epubsPath = Path.Combine(PathHelper.GetUsersDataRootFolder(), "epubs");

            // is enough space to download the book
            Int64? freeSpaceLeft = GetWritablePartFreeSpace();
            // The installed book's size is added back because the download replaces it: 800 free
            // plus 200 for the old copy gives 1000, which is then compared with the new size.
            if (Directory.Exists(epubsPath))
            {
                var previousBook = dbHelper.books.loadBook(Properties.Settings.Default.StandaloneId);
                if (previousBook != null && previousBook.size != null)
                {
                    freeSpaceLeft += previousBook.size;
                }
            }
            if (freeSpaceLeft != null && bookToUpdate.size != null && freeSpaceLeft < bookToUpdate.size)
            {
                MessageBox.Show(string.Format(Resource.update_standalone_space_error, Resource.update_standalone_book,bookToUpdate.size), Locale.Resource.update_title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                LaunchApp();
                return;
            }

            CancelBtn.Enabled = true;
            IntroLabel.Visible = false;
            ClientSize = new System.Drawing.Size(436, 100);

            // Recorded before CreateDirectory, which succeeds whether or not the folder exists.
            epubsFolderExistsBeforeUpdate = Directory.Exists(epubsPath);
            Directory.CreateDirectory(epubsPath);

            PathHelper.UpdateStandaloneEpubRootFolder();

            // These delegates are static on DownloadManager and must be set before
            // startBookDownload so every callback reaches this dialog.
            DownloadManager.downloadProgressDelegate = onBookDownloadProgress;
            DownloadManager.downloadRemoteFilesCompleteDelegate = onBookDownloadRemoteFilesComplete;
            DownloadManager.downloadCompleteDelegate = onBookDownloadComplete;
            DownloadManager.downloadErrorDelegate = onBookDownloadError;
            DownloadManager.Instance.startBookDownload(bookToUpdate);
        }

        delegate void UpdateBookDelegate();
        public delegate void UpdateProgressDelegate(int progress);

        private void UpdateBookProgress (int progress)
        {
            ProgressBar.Value = progress;
        }

        // Appelée lors du téléchargement de fichier du livre
        private void onBookDownloadProgress(BookDownloader b)
        {
            // The value goes straight into the bar, whose range was set to 0..100 in
            // UpdateBtn_Click.
            this.Invoke(new UpdateProgressDelegate(UpdateBookProgress),new object[] {b.progress});
        }

        // Appelée quand on a fini de télécharger les fichiers du livre
        private void onBookDownloadRemoteFilesComplete(BookDownloader b)
        {
            // Once the remote files are in, installation has begun and Cancel is disabled.
            this.Invoke(new UpdateBookDelegate(DisableCancel));
        }

        private void DisableCancel()
        {
            ProgressDetail.Text = Locale.Resource.update_install;
            CancelBtn.Enabled = false;
        }

        // Appelée quand tout est fini
        private void onBookDownloadComplete(BookDownloader b)
        {
            // The stored size is updated only when the API supplied one.
            if (this.bookToUpdate.size != null)
                dbHelper.books.updateBookSize(this.bookToUpdate);
            RelaunchApp(false);
        }

        // Appelée en cas d'erreur lors du téléchargement du livre
        private void onBookDownloadError(BookDownloader b)
        {
            MessageBox.Show(String.Format(Locale.Resource.update_book_error, Config.Title), Locale.Resource.update_title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // After an error the whole epubs root is removed before reloading.
            RelaunchApp(true);
        }

        /// <summary>
        /// Deletion failures are only traced; the epub root is recomputed either way and the reload
        /// is marshalled onto the UI thread.
        /// </summary>
        private void RelaunchApp(Boolean removeEpubsFolder)
        {
            if (removeEpubsFolder)
            {
                try
                {
                    if (Directory.Exists(PathHelper.GetEpubsRootFolder()))
                        Directory.Delete(PathHelper.GetEpubsRootFolder(), true);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Relaunch StandaloneApp Error removing epubs folder : " + e.Message);
                }
            }
            PathHelper.UpdateStandaloneEpubRootFolder();
            this.Invoke(new UpdateBookDelegate(ReloadApp));
        }

        /// <summary>
        /// The parent reloads its data before this dialog closes and the parent becomes visible
        /// again.
        /// </summary>
        private void ReloadApp()
        {
            this.updateManager.parentForm.ReloadApp();
            this.Close();
            this.updateManager.parentForm.Opacity = 1.0;
        }

        /// <summary>
        /// Finds the ready removable drive whose label equals the Storage setting and returns its
        /// free space in whole megabytes, e.g. 1 610 612 736 bytes gives 1536; null when no drive
        /// matches.
        /// </summary>
        private Int64? GetWritablePartFreeSpace()
        {
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                if (d.IsReady && d.DriveType == DriveType.Removable && d.VolumeLabel == Properties.Settings.Default.Storage)
                {
                    return d.TotalFreeSpace / 1024 / 1024;
                }
            }
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every optional control starts hidden; only the intro label and Cancel show while the
        /// first check runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.UpdateBtn = new Button();
            this.ProgressBar = new ProgressBar();
            this.LaterBtn = new Button();
            this.IntroLabel = new Label();
            this.ProgressDetail = new Label();
            this.CancelBtn = new Button();
            this.descriptionBox = new TextBox();
            this.SuspendLayout();
            // 
            // UpdateBtn
            // 
            this.UpdateBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.UpdateBtn.Location = new System.Drawing.Point(328, 70);
            this.UpdateBtn.Name = "UpdateBtn";
            this.UpdateBtn.Size = new System.Drawing.Size(100, 28);
            this.UpdateBtn.TabIndex = 0;
            this.UpdateBtn.Text = "Update";
            this.UpdateBtn.UseVisualStyleBackColor = true;
            this.UpdateBtn.Visible = false;
            this.UpdateBtn.Click += new EventHandler(this.UpdateBtn_Click);
            // 
            // ProgressBar
            // 
            this.ProgressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ProgressBar.Location = new System.Drawing.Point(5, 16);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(426, 23);
            this.ProgressBar.TabIndex = 1;
            this.ProgressBar.Visible = false;
            // 
            // LaterBtn
            // 
            this.LaterBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.LaterBtn.Location = new System.Drawing.Point(5, 70);
            this.LaterBtn.Name = "LaterBtn";
            this.LaterBtn.Size = new System.Drawing.Size(100, 28);
            this.LaterBtn.TabIndex = 2;
            this.LaterBtn.Text = "Later";
            this.LaterBtn.UseVisualStyleBackColor = true;
            this.LaterBtn.Visible = false;
            this.LaterBtn.Click += new EventHandler(this.LaterBtn_Click);
            // 
            // IntroLabel
            // 
            this.IntroLabel.AutoSize = true;
            this.IntroLabel.Location = new System.Drawing.Point(5, 9);
            this.IntroLabel.Name = "IntroLabel";
            this.IntroLabel.Size = new System.Drawing.Size(87, 13);
            this.IntroLabel.TabIndex = 3;
            this.IntroLabel.Text = "Update available";
            // 
            // ProgressDetail
            // 
            this.ProgressDetail.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.ProgressDetail.AutoSize = true;
            this.ProgressDetail.Location = new System.Drawing.Point(5, 45);
            this.ProgressDetail.Name = "ProgressDetail";
            this.ProgressDetail.Size = new System.Drawing.Size(0, 13);
            this.ProgressDetail.TabIndex = 4;
            this.ProgressDetail.Visible = false;
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.CancelBtn.Location = new System.Drawing.Point(120, 70);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(182, 28);
            this.CancelBtn.TabIndex = 5;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new EventHandler(this.CancelBtn_Click);
            // 
            // descriptionBox
            // 
            this.descriptionBox.BackColor = System.Drawing.SystemColors.Window;
            this.descriptionBox.Location = new System.Drawing.Point(5, 53);
            this.descriptionBox.Multiline = true;
            this.descriptionBox.Name = "descriptionBox";
            this.descriptionBox.ReadOnly = true;
            this.descriptionBox.ScrollBars = ScrollBars.Vertical;
            this.descriptionBox.Size = new System.Drawing.Size(426, 115);
            this.descriptionBox.TabIndex = 6;
            this.descriptionBox.Visible = false;
            // 
            // UpdateStandalone
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(436, 108);
            this.ControlBox = false;
            this.Controls.Add(this.descriptionBox);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.ProgressDetail);
            this.Controls.Add(this.IntroLabel);
            this.Controls.Add(this.LaterBtn);
            this.Controls.Add(this.ProgressBar);
            this.Controls.Add(this.UpdateBtn);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MinimumSize = new System.Drawing.Size(320, 50);
            this.Name = "UpdateStandalone";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Application Update";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
