/*
 * Updates a standalone copy at startup, either the application itself or its single bundled book,
 * while the parent form stays invisible. On a read-only part it asks UpdateManager whether a newer
 * app exists. If the user accepts, it downloads a zip to a temp file, extracts it over the
 * standalone folder in a BackgroundWorker, patches the config and writes a version marker.
 * Otherwise, or when no updated executable can be started, it queries the user API with the stored
 * token and compares book dates. Book downloads report through DownloadManager's static callbacks
 * and come back to the UI thread with Invoke.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Data.SQLite;
using SearchWrapper;
using System.Reflection;
using Ionic.Zip;
using System.Threading;
using Newtonsoft.Json;
using System.Drawing;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MiraTec.Locale;
using MiraTec.Update;
using MiraTec.Download;
using MiraTec.Model.VO;
using MiraTec.ResourceHandler.PubDistrib;

namespace MiraTec.Update {
	public class UpdateStandalone : Form {
		/// <summary>
		/// Parameterless callback used with Invoke to run UI-changing methods from thread-pool
		/// callbacks.
		/// </summary>
		private delegate void UpdateBookDelegate();
        /// <summary>
        /// Lets a book progress value cross to the UI thread through Invoke.
        /// </summary>
        public delegate void UpdateProgressDelegate(int progress);

		/// <summary>
		/// Compared against GetWritablePartFreeSpace, which returns whole megabytes.
		/// </summary>
		private const long miniFreeSpaceForUpdate = 500; // in Mo

		/// <summary>
		/// Kept in a field so CancelBtn_Click can stop the app zip download.
		/// </summary>
		WebClient webClient;
		/// <summary>
		/// Kept in a field so CancelBtn_Click can request cancellation between zip entries.
		/// </summary>
		private BackgroundWorker unzipWorker;
		/// <summary>
		/// Random temp file that holds the app zip; it is deleted in ExtractAppCompleted whatever
		/// the extraction result.
		/// </summary>
		private string appZipFilePath;

		UpdateManager updateManager;
		DatabaseHelper dbHelper;

        // Book Update
        private bool updatingBook = false;

        /// <summary>
        /// Read back by HttpRequestCallBack because BeginGetResponse is given no state object.
        /// </summary>
        private HttpWebRequest request;
        /// <summary>
        /// Kept so the finally block can close the response on both the success path and the
        /// protocol-error path.
        /// </summary>
        private HttpWebResponse response = null;

        /// <summary>
        /// Server copy of the bundled book from the user API; a non-null value also makes Cancel
        /// delete the book and reload the app.
        /// </summary>
        private BookVO bookToUpdate;
        /// <summary>
        /// Recorded just before the epubs folder is created, so a cancel removes the folder only if
        /// this update created it.
        /// </summary>
        private bool epubsFolderExistsBeforeUpdate;

        /// <summary>
        /// Fires once, 20 s after the updated executable is started, to exit this process.
        /// </summary>
        private System.Timers.Timer timer;

		public UpdateStandalone(UpdateManager manager) {
			updateManager = manager;
			dbHelper = DownloadManager.Instance.databaseHelper;
			// Hides the parent until LaunchApp (book mode) or ReloadApp restores opacity to 1.
			updateManager.parentForm.Opacity = 0;

			if(Config.Language != "") {
				System.Threading.Thread.CurrentThread.CurrentUICulture=new System.Globalization.CultureInfo(Config.Language);
			}

			InitializeComponent();

			Text = Resource.update_title;
			IntroLabel.Text = Resource.update_check;
			ProgressDetail.Text = Resource.update_download;
			LaterBtn.Text = Resource.update_btn_later;
			UpdateBtn.Text = Resource.update_btn_update;
			CancelBtn.Text = Resource.cancel;

			// if read only part, check app update
            if (PathHelper.IsStandaloneRunningOnReadOnlyPart()) {
                // Used when no version marker exists, i.e. the running build's own version is
                // reported to the update check.
                string version = Application.ProductVersion;

                string versionFile = Path.Combine(PathHelper.GetStandaloneFolder(), ".app/jdpversion");
                if (File.Exists(versionFile)) {
                    version = File.ReadAllText(versionFile);
                }

                // UpdateDelegate is called back once UpdateManager has set needToUpdate and
                // updateData.
                updateManager.CheckAppUpdate(version, new ApplicationUpdateCheckDelegate(UpdateDelegate));
            } else {
                // On a writable install only the book can be updated, so the app check is skipped.
                CheckBookUpdate();
            }
		}

		public void UpdateDelegate () {
			if (updateManager.needToUpdate) {
				// Enlarges the form from its designer height so the release notes box and both
				// buttons fit.
				this.ClientSize = new Size(436, 268);

				// Update infos
				IntroLabel.Text = Resource.update_intro;

				ProgressBar.Visible = true;
				descriptionBox.Visible = true;
				descriptionBox.Text = updateManager.updateData.description;

				LaterBtn.Visible = true;
				UpdateBtn.Visible = true;
				CancelBtn.Visible = false;
			}else {
                // No app update: LaunchApp goes on to the book check when no updated executable
                // and marker are present.
                LaunchApp();
            }
		}

		void UpdateBtn_Click(object sender, EventArgs e) {
			UpdateBtn.Visible = false;
			LaterBtn.Visible = false;
			CancelBtn.Visible = true;

			ProgressBar.Visible = true;
			ProgressDetail.Visible = true;
			ProgressBar.Minimum=0;
			ProgressBar.Maximum=100;
			ProgressBar.Value=0;

            // The same button serves both stages; CheckBookUpdate sets updatingBook, which sends a
            // later click to the book download.
            if (updatingBook) {
                this.downloadBook();
            } else {
                this.downloadApp();
            }
		}

        private void downloadApp () {

			// Check free space
			long? freeSpace = GetWritablePartFreeSpace();
			// An unknown free space (no matching removable drive) lets the update go on; only a
			// known value under 500 MB stops it.
			if(freeSpace.HasValue && freeSpace < miniFreeSpaceForUpdate && freeSpace.HasValue){ //if free space is known and is less than the minimum value, stop the update =>the standalone itself uses less space
				MessageBox.Show(
					string.Format(Resource.update_standalone_space_error, Resource.update_standalone_app, miniFreeSpaceForUpdate),
					Resource.update_title,
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning
				);
				this.LaunchApp();
				return;
			}

			// Download file
			webClient = new WebClient();
			webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(FileCompleted);
			webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgress);

			// create random temp path
			appZipFilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			// GetRandomFileName can repeat an existing name, so it draws again until the path is
			// unused.
			while (File.Exists(appZipFilePath)) {
				appZipFilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			}

			// UpdateURL must contain "update.json": its text from there on is replaced by the zip
			// name, so ".../x/update.json" becomes ".../x/" plus filenameZip. Without it IndexOf
			// returns -1 and Remove throws.
			string updateURL = Config.UpdateURL.Remove( Config.UpdateURL.IndexOf("update.json") ) + updateManager.updateData.filenameZip;
			webClient.DownloadFileAsync(new Uri(updateURL), appZipFilePath); 
		}

		private void FileCompleted (object sender, AsyncCompletedEventArgs e) {
			// A cancelled download returns without action, because CancelBtn_Click already calls
			// LaunchApp itself.
			if (e.Error != null && ! e.Cancelled) {
				MessageBox.Show(
					string.Format(Resource.update_app_error, Config.Title),
					Resource.update_title,
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning
				);
                this.LaunchApp();
			} else if( e.Cancelled ) {
				return;
			} else {
				ProgressDetail.Text = Resource.update_install;

                // Cancel is disabled from here because files are about to be overwritten in place.
                CancelBtn.Enabled = false;

                // this file say we use the current version of the app
                // we can update again
                string versionFile = Path.Combine(PathHelper.GetStandaloneFolder(), ".app/jdpversion");
                try {
                  if (File.Exists(versionFile)) {
                      // The marker is removed before extraction and only rewritten at the very end
                      // of DoWork, so an interrupted install leaves no marker and LaunchApp will
                      // not start the half-written executable.
                      File.Delete(versionFile);
                  }
                } catch (Exception ex) {
                    Trace.WriteLine("Standalone update : error removing jdpversion file : " + ex.ToString());
                }

				unzipWorker = new BackgroundWorker();
				unzipWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ExtractAppCompleted);
				unzipWorker.WorkerReportsProgress = true;
				unzipWorker.ProgressChanged += new ProgressChangedEventHandler(ExtractProgress);
				unzipWorker.WorkerSupportsCancellation = true;
				unzipWorker.DoWork += (object o, DoWorkEventArgs ev) => {

                    // extract all content
					using (ZipFile zip = ZipFile.Read(appZipFilePath)) {
						int i = 0;
						foreach (ZipEntry zippedFile in zip) {
							if (unzipWorker.CancellationPending) {
								//we want to stop the unzip process but the zip is sometimes locked by the unziper so we can't delete it
								//we hope the system delete it later because it's in the 'temp' folder
								return;
							}
							// Integer percentage of entries reached, e.g. entry index 3 of 12
							// gives 25, which ExtractProgress turns into 62 on the bar.
							unzipWorker.ReportProgress(100 * i / zip.Count);
							i++;
							// Entries whose resolved path leaves the standalone folder, such as
							// "..\x.dll", are logged and not extracted.
							if (!IsEntryInsideFolder(PathHelper.GetStandaloneFolder(), zippedFile.FileName)) {
								Trace.WriteLine("Standalone update : skipping entry outside app folder : " + zippedFile.FileName);
								continue;
							}
							zippedFile.Extract( PathHelper.GetStandaloneFolder(), ExtractExistingFileAction.OverwriteSilently );
						}
					}

                    // update config file
                    // retro compatibility : update file _MiraTec.exe.gardevel - all we need is to write a valid xml file
                    string path = Assembly.GetExecutingAssembly().Location;
                    // The running assembly's file name without extension names the exe, config,
                    // .bin and protection files below.
                    string appFile = Path.GetFileNameWithoutExtension(path);
                    string appRelativePath = Path.Combine(PathHelper.GetStandaloneFolder(), ".app/" + appFile + ".exe.config");
                    string configFileContent = File.ReadAllText(appRelativePath);

                    // Each pattern only matches the shipped placeholder value (False or Default),
                    // so a setting that already holds a real value is left as it is. $1 keeps the
                    // original whitespace between the tags.
                    string patternModeStandalone = "<setting name=\"ModeStandalone\" serializeAs=\"String\">([\\r\\n\\s]*)<value>False</value>";
                    string replacementModeStandalone = "<setting name=\"ModeStandalone\" serializeAs=\"String\">$1<value>True</value>";
                    Regex rgxModeStandalone = new Regex(patternModeStandalone);
                    configFileContent = rgxModeStandalone.Replace(configFileContent, replacementModeStandalone);

                    string patternIdStandalone = "<setting name=\"StandaloneId\" serializeAs=\"String\">([\\r\\n\\s]*)<value>Default</value>";
                    // The current process's StandaloneId and Storage values are put into the new
                    // config as they are, so the updated app keeps this copy's identity and
                    // storage volume label.
                    string replacementIdStandalone = "<setting name=\"StandaloneId\" serializeAs=\"String\">$1<value>" + Properties.Settings.Default.StandaloneId + "</value>";
                    Regex rgxIdStandalone = new Regex(patternIdStandalone);
                    configFileContent = rgxIdStandalone.Replace(configFileContent, replacementIdStandalone);

                    string patternStorage = "<setting name=\"Storage\" serializeAs=\"String\">([\\r\\n\\s]*)<value>Default</value>";
                    string replacementStorage = "<setting name=\"Storage\" serializeAs=\"String\">$1<value>" + Properties.Settings.Default.Storage + "</value>";
                    Regex rgxStorage = new Regex(patternStorage);
                    configFileContent = rgxStorage.Replace(configFileContent, replacementStorage);

                    Trace.WriteLine("Update standalone app : updated config Content : " + configFileContent);
                    File.WriteAllText(appRelativePath, configFileContent);

                    // Ensure we set the windows part as writable
                    string readOnlyPart = Path.Combine(PathHelper.GetStandaloneFolder(), ".readOnlyPart");
                    // An existing marker only gets its attributes reset to Normal; a missing one
                    // is created holding the volume label of the drive that runs this executable.
                    if(File.Exists(readOnlyPart)) {
                        File.SetAttributes(readOnlyPart, FileAttributes.Normal);
                    } else { //if file already exists but hidden, set it to Normal. If not, create it
                        string drive = Path.GetPathRoot(Assembly.GetExecutingAssembly().Location);
                        DriveInfo[] drives = DriveInfo.GetDrives();
                        foreach (DriveInfo d in drives) {
                            // Path.GetPathRoot yields a form like "E:\", which matches
                            // DriveInfo.Name; if that drive is not ready, no marker is written.
                            if (d.IsReady && d.Name == drive) {
                                File.WriteAllText(readOnlyPart, d.VolumeLabel);
                                break;
                            }
                        }
                    }

                    // check protection files
                    string standaloneFolder = Directory.GetParent(path).FullName;
                    // The protection file name is the exe name's first eight characters
                    // upper-cased plus a fixed extension; a name shorter than eight characters
                    // makes Substring throw, which ends the worker with an error.
                    string newProtectionFile =  Path.Combine(standaloneFolder, appFile.Substring(0, 8).ToUpper() + ".QZ_");
                    string newOtherProtectionFile = Path.Combine(standaloneFolder, appFile + ".W_X");
                    // Runs only when both protection files sit beside the running exe. The
                    // extracted exe and config are then renamed to .bin and .bin.config, and the
                    // outer exe and protection files are copied into .app.
                    if (File.Exists(newProtectionFile) && File.Exists(newOtherProtectionFile)) {
                        Trace.WriteLine("Update standalone app : Copying protection files ...");

                        string appPath = Path.Combine(PathHelper.GetStandaloneFolder(), ".app");
                        // move exe file
                        string workingExeFile =  Path.Combine(appPath, appFile + ".bin");
                        if (File.Exists(workingExeFile)) {
                            // File.Move fails if the target exists, so any earlier .bin is deleted
                            // first; the same applies to .bin.config.
                            File.Delete(workingExeFile);
                        }
                        File.Move( Path.Combine(appPath, appFile + ".exe"), workingExeFile);

                        // move exe.config file
                        string workingExeConfigFile =  Path.Combine(appPath, appFile + ".bin.config");
                        if (File.Exists(workingExeConfigFile)) {
                            File.Delete(workingExeConfigFile);
                        }
                        File.Move( Path.Combine(appPath, appFile + ".exe.config"), workingExeConfigFile);

                        // copy exe file
                        File.Copy( Path.Combine(standaloneFolder, appFile + ".exe"), Path.Combine(appPath, appFile + ".exe"), true );
                        // copy protection files
                        File.Copy( newProtectionFile, Path.Combine(appPath, appFile.Substring(0, 8).ToUpper() + ".QZ_"), true );
                        File.Copy( newOtherProtectionFile, Path.Combine(appPath, appFile + ".W_X"), true );
                    }

                    // Writing version file
                    File.WriteAllText(versionFile, updateManager.updateData.version);
				};
				// Progress and completion events are raised back on the UI thread because the
				// worker is started from it.
				unzipWorker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Resolves the entry against the base folder and accepts it only if the full path still
		/// starts with that folder. An empty base means the current directory.
		/// </summary>
		private static bool IsEntryInsideFolder(string baseFolder, string entryName) {
			string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
			// The trailing separator stops a sibling such as "C:\app2\f" from passing a "C:\app"
			// prefix test.
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) {
				root += Path.DirectorySeparatorChar;
			}
			string target = Path.GetFullPath(Path.Combine(root, entryName));
			// Case is ignored because Windows paths are case-insensitive.
			return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Whether extraction failed or not, the temp zip is removed and LaunchApp decides what
		/// runs next.
		/// </summary>
		private void ExtractAppCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                Trace.WriteLine("Error updating standalone app = " + e.Error.ToString());
				MessageBox.Show(
					string.Format(Resource.update_app_error, Config.Title),
					Resource.update_title,
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning
				);
            }

            try {
                if (File.Exists(appZipFilePath)) {
                    File.Delete(appZipFilePath);
                }
            } catch (Exception ex) {
                Trace.WriteLine("Standalone update : error removing downloaded archive : " + ex.ToString());
            }

            this.LaunchApp();
		}

		private void DownloadProgress (object sender, DownloadProgressChangedEventArgs e) {
			// Download fills the first half of the bar: 60 % downloaded shows as 30.
			ProgressBar.Value = e.ProgressPercentage / 2;
		}

		private void ExtractProgress (object sender, ProgressChangedEventArgs e) {
			// Extraction fills the second half: 40 % extracted shows as 70.
			ProgressBar.Value = 50 + e.ProgressPercentage / 2;
		}

		void LaterBtn_Click(object sender, EventArgs e) {
			LaunchApp();
		}

		/// <summary>
		/// Cancel applies to whichever stage is running. In book mode, a known bookToUpdate is also
		/// deleted and the app reloaded, and the epubs folder is removed only if it did not exist
		/// before.
		/// </summary>
		void CancelBtn_Click(object sender, EventArgs e) {
			if (webClient != null) {
				webClient.CancelAsync();
			}
			if (unzipWorker != null) {
				unzipWorker.CancelAsync();
			}
            if (bookToUpdate != null) {
                DownloadManager.Instance.deleteBook(bookToUpdate, null);

                RelaunchApp(! epubsFolderExistsBeforeUpdate);
            }

            this.LaunchApp();
		}

		private void LaunchApp () {
			Trace.WriteLine("Standalone update : launch app");

            // In book mode there is no other process to start; the form closes and the parent
            // becomes visible again.
            if (updatingBook) {
                Close();
                updateManager.parentForm.Opacity = 1;
                return;
            }

            string versionFile = Path.Combine(PathHelper.GetStandaloneFolder(), ".app/jdpversion");
            string path = Assembly.GetExecutingAssembly().Location;
            string appFile = Path.GetFileNameWithoutExtension(path);
            string fullPathExeFile = Path.Combine(PathHelper.GetStandaloneFolder(), appFile + ".exe");
            // The new executable is started only if it exists in the standalone folder and the
            // version marker was written. Otherwise control falls to the book check.
            if (File.Exists(fullPathExeFile) && File.Exists(versionFile)) {
                Trace.WriteLine("Standalone update : launch other app : " + fullPathExeFile);
                Process p = new Process();
                p.StartInfo = new ProcessStartInfo(fullPathExeFile);
                p.StartInfo.WorkingDirectory = PathHelper.GetStandaloneFolder();
                p.Start();
                Trace.WriteLine("Standalone update : before exit");
                Close();

                // timer ...
                timer = new System.Timers.Timer(20000);
                timer.Elapsed += new System.Timers.ElapsedEventHandler(OnKillTimedEvent);
                timer.Start();
            } else {
                CheckBookUpdate();
            }
		}

        void OnKillTimedEvent(object source, System.Timers.ElapsedEventArgs e) {
            timer.Stop();

			Application.Exit();
        }

        private void CheckBookUpdate() {
            // From here on LaunchApp closes this form instead of restarting, and the Update button
            // downloads the book.
            updatingBook = true;

			ClientSize = new Size(436, 78);

            Text = Resource.update_book_title;
            IntroLabel.Text = Resource.update_check;

            ProgressBar.Visible = false;
            ProgressDetail.Visible = false;
            descriptionBox.Visible = false;

            LaterBtn.Visible = false;
            UpdateBtn.Visible = false;
            CancelBtn.Visible = true;

            RequestState myRequestState = new RequestState();
            request = (HttpWebRequest) WebRequest.Create(Config.PubDistribURL + "/api/1.7/user");

            myRequestState.Request = request;

            request.Method = "GET";
            request.Accept = "application/json";
            request.ContentType = "application/json";
            request.KeepAlive = true;
            request.Headers.Add("X-Requested-With", "XMLHttpRequest");

            string tokenValue = dbHelper.preferences.loadPreference("last_user_auth_token");
            // The preference is stored JSON-encoded, so it is unwrapped to a plain string. A JSON
            // null gives null, and without a token the check is skipped.
            tokenValue = JsonConvert.DeserializeObject<string>(tokenValue);
            if (tokenValue == null) {
                this.LaunchApp();
                return;
            }
            request.Headers.Add("Authorization", tokenValue);

            // Set a timeout on the request
            IAsyncResult responseResult = request.BeginGetResponse(new AsyncCallback(HttpRequestCallBack), null);

            // Register the timeout callback
            ThreadPool.RegisterWaitForSingleObject(responseResult.AsyncWaitHandle, RequestTimeoutCallback, myRequestState, 45000, true);
        }

 		/// <summary>
 		/// Runs on a thread-pool thread. A signalled handle (timedout false) means the response
 		/// already arrived and nothing is done.
 		/// </summary>
 		private void RequestTimeoutCallback(object state, bool timedout) {
            if (timedout) {
                Trace.WriteLine("Standalone check book update : Request timeout");

                RequestState request = (RequestState)state;
                if (request != null && request.Request != null) {
                    request.Request.Abort();
                }

                // the aborted request completes through HttpRequestCallBack, which launches the app on the UI thread
            }
        }

        /// <summary>
        /// Completion callback on a thread-pool thread. The finally block always invokes exactly
        /// one of askToDownloadBook or LaunchApp on the UI thread, so the form never stays stuck on
        /// the check screen, even after errors or an abort.
        /// </summary>
        private void HttpRequestCallBack(IAsyncResult result) {
            bool updateBook = false;
            try {
                response = request.EndGetResponse(result) as HttpWebResponse;
                // Only a Content-Type exactly equal to "application/json" is parsed; any other
                // value leaves updateBook false.
                if ( response.ContentType == "application/json" ){
                    using (Stream stream = response.GetResponseStream())
                    {
                        var reader = new StreamReader(stream);
                        string content = reader.ReadToEnd();
                        UserVO user = JsonConvert.DeserializeObject<UserVO>(content);

                        bookToUpdate = user.getBook(Properties.Settings.Default.StandaloneId);

                        BookVO infosBook = dbHelper.books.loadBook(Properties.Settings.Default.StandaloneId);
                        if (bookToUpdate != null && infosBook != null) {
                            // The user API record is given the local URL prefix and cover, so the
                            // download uses the same locations as the installed copy.
                            bookToUpdate.url_prefix = infosBook.url_prefix;
                            bookToUpdate.url_cover = infosBook.url_cover;
                        }

                        // An update is offered only when both records exist and the server's
                        // updated_at is later than the local download_date. For example, updated
                        // 10 March against downloaded 1 March gives true.
                        updateBook = (bookToUpdate != null && infosBook != null &&
                                      Convert.ToDateTime( bookToUpdate.updated_at ) > Convert.ToDateTime( infosBook.download_date ));
                    }
                }
            } catch (WebException ex) {
                Trace.WriteLine("WebException raised!");
                Trace.WriteLine(ex.Message);
                if (ex.Status == WebExceptionStatus.ProtocolError){
                    // For HTTP error statuses the error response is kept so its code can be logged
                    // and the finally block can close it.
                    response = ((HttpWebResponse)ex.Response);
                    Trace.WriteLine("Errorcode: " + (int)response.StatusCode);
                }else{
                    Trace.WriteLine("Error: " + ex.Status);
                }
            } catch (Exception ex) {
                Trace.WriteLine("Exception raised!");
                Trace.WriteLine("Source : " + ex.Source );
                Trace.WriteLine("Message : " + ex.Message );
            } finally {
                if( response != null ){
                    response.Close();
                }

                if (updateBook) {
                    this.Invoke(new UpdateBookDelegate(this.askToDownloadBook));
                } else {
                    this.Invoke(new UpdateBookDelegate(this.LaunchApp));
                }
            }
        }

        private void askToDownloadBook () {
			ClientSize = new Size(436, 100);
            // Shows Later and Update; Later closes via LaunchApp, and Update calls downloadBook
            // because updatingBook is set.
            IntroLabel.Text = Resource.update_book_intro;

            LaterBtn.Visible = true;
            UpdateBtn.Visible = true;
            CancelBtn.Visible = false;
        }

        private void downloadBook () {
            // check space disk
            // book already exists
            string standaloneEpubsFolder = Path.Combine(PathHelper.GetUsersDataRootFolder(), "epubs");
            long? freeSpace = GetWritablePartFreeSpace();
            if (Directory.Exists(standaloneEpubsFolder)) {
                BookVO bookDownloaded = dbHelper.books.loadBook(Properties.Settings.Default.StandaloneId);
                 if (bookDownloaded != null && bookDownloaded.size.HasValue) {
                     // The installed copy will be replaced, so its recorded size is added to the
                     // free space before the comparison.
                     freeSpace += bookDownloaded.size;
                 }
            }
            // With no matching removable drive, free space is unknown and the download proceeds
            // without a size check.
            if (freeSpace.HasValue) {
                if (bookToUpdate.size.HasValue && freeSpace < bookToUpdate.size) {
                    MessageBox.Show(
                        string.Format(Resource.update_standalone_space_error, Resource.update_standalone_book, bookToUpdate.size),
                        Resource.update_title,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning
                    );
                    this.LaunchApp();
                    return;
                }
            }

			CancelBtn.Enabled = true;
            IntroLabel.Visible = false;
			ClientSize = new Size(436, 100);

            epubsFolderExistsBeforeUpdate = Directory.Exists(standaloneEpubsFolder);
            // create epubs folder if not exists ...
            Directory.CreateDirectory(standaloneEpubsFolder);
            // Called after the folder exists so the epub root points at the standalone epubs
            // folder for this download.
            PathHelper.UpdateStandaloneEpubRootFolder();

            // Download the book files
            DownloadManager.downloadProgressDelegate = new DownloadManager.DownloadBookDelegate(this.onBookDownloadProgress);
            // These are static DownloadManager fields, so they are assigned before
            // startBookDownload; they replace whatever handlers were set before.
            DownloadManager.downloadRemoteFilesCompleteDelegate = new DownloadManager.DownloadBookDelegate(this.onBookDownloadRemoteFilesComplete);
            DownloadManager.downloadCompleteDelegate = new DownloadManager.DownloadBookDelegate(this.onBookDownloadComplete);
            DownloadManager.downloadErrorDelegate = new DownloadManager.DownloadBookDelegate(this.onBookDownloadError);
            DownloadManager.Instance.startBookDownload(bookToUpdate);
        }

		private void UpdateBookProgress (int progress) {
			ProgressBar.Value = progress;
		}

        private void onBookDownloadProgress (BookDownloader b) {
            // Invoke blocks the reporting thread until the bar is updated on the UI thread.
            this.Invoke(new UpdateProgressDelegate(this.UpdateBookProgress), b.progress);
        }

        private void onBookDownloadRemoteFilesComplete (BookDownloader b) {
            // Once remote files are fetched, Cancel is disabled, since deleting the book is no
            // longer offered during installation.
            this.Invoke(new UpdateBookDelegate(this.DisableCancel));
        }

        private void DisableCancel () {
			ProgressDetail.Text = Resource.update_install;

            CancelBtn.Enabled = false;
        }

        private void onBookDownloadComplete (BookDownloader b) {
            if (bookToUpdate.size.HasValue) {
                // The size from the server is stored so the next update's free-space check can
                // count it.
                dbHelper.books.updateBookSize(bookToUpdate);
            }
            // Success keeps the epubs folder and reloads the app with the new book.
            this.RelaunchApp(false);
        }

        private void onBookDownloadError (BookDownloader b) {
            MessageBox.Show(
                string.Format(Resource.update_book_error, Config.Title),
                Resource.update_title,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning
            );

            // On failure the whole epubs root is removed before reloading.
            this.RelaunchApp(true);
        }

        /// <summary>
        /// Removal errors are only logged, so the reload always happens. The epub root is refreshed
        /// after any deletion, and ReloadApp runs on the UI thread through Invoke.
        /// </summary>
        private void RelaunchApp (bool removeEpubsFolder) {
            if (removeEpubsFolder) {
                try {
                    if (Directory.Exists(PathHelper.GetEpubsRootFolder())) {
                        Directory.Delete(PathHelper.GetEpubsRootFolder(), true);
                    }
                } catch (Exception ex) {
                    Trace.WriteLine("Relaunch StandaloneApp Error removing epubs folder : " + ex.Message);
                }
            }
            PathHelper.UpdateStandaloneEpubRootFolder();
            Invoke(new UpdateBookDelegate( this.ReloadApp ));
        }

        private void ReloadApp () {
            // The parent reloads before this form closes and the parent becomes visible again.
            updateManager.parentForm.ReloadApp();
            Close();
            updateManager.parentForm.Opacity = 1;
        }

        private long? GetWritablePartFreeSpace() {
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo d in drives) {
                // Selects the first ready removable drive whose volume label equals the Storage
                // setting. For example, 1,610,612,736 free bytes give 1536 MB after the two
                // integer divisions.
                if (d.IsReady && (d.DriveType == DriveType.Removable) && (d.VolumeLabel == Properties.Settings.Default.Storage)) {
                    return (d.TotalFreeSpace / 1024 / 1024);
                }
            }
            // Null means the storage drive was not found; callers then skip their space checks.
            return null;
        }

		#region Code generated by the Windows Form Designer

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button UpdateBtn;
		private System.Windows.Forms.ProgressBar ProgressBar;
		private System.Windows.Forms.Button LaterBtn;
		private System.Windows.Forms.Label IntroLabel;
		private System.Windows.Forms.Label ProgressDetail;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.TextBox descriptionBox;


		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent () {
			this.UpdateBtn = new System.Windows.Forms.Button();
			this.ProgressBar = new System.Windows.Forms.ProgressBar();
			this.LaterBtn = new System.Windows.Forms.Button();
			this.IntroLabel = new System.Windows.Forms.Label();
			this.ProgressDetail = new System.Windows.Forms.Label();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.descriptionBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// UpdateBtn
			// 
			this.UpdateBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.UpdateBtn.Location = new System.Drawing.Point(328, 70);
			this.UpdateBtn.Name = "UpdateBtn";
			this.UpdateBtn.Size = new System.Drawing.Size(100, 28);
			this.UpdateBtn.TabIndex = 0;
			this.UpdateBtn.Text = "Update";
			this.UpdateBtn.UseVisualStyleBackColor = true;
			this.UpdateBtn.Visible = false;
			this.UpdateBtn.Click += new System.EventHandler(this.UpdateBtn_Click);
			// 
			// ProgressBar
			// 
			this.ProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.ProgressBar.Location = new System.Drawing.Point(5, 16);
			this.ProgressBar.Name = "ProgressBar";
			this.ProgressBar.Size = new System.Drawing.Size(426, 23);
			this.ProgressBar.TabIndex = 1;
			this.ProgressBar.Visible = false;
			// 
			// LaterBtn
			// 
			this.LaterBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.LaterBtn.Location = new System.Drawing.Point(5, 70);
			this.LaterBtn.Name = "LaterBtn";
			this.LaterBtn.Size = new System.Drawing.Size(100, 28);
			this.LaterBtn.TabIndex = 2;
			this.LaterBtn.Text = "Later";
			this.LaterBtn.UseVisualStyleBackColor = true;
			this.LaterBtn.Visible = false;
			this.LaterBtn.Click += new System.EventHandler(this.LaterBtn_Click);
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
			this.ProgressDetail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ProgressDetail.AutoSize = true;
			this.ProgressDetail.Location = new System.Drawing.Point(5, 45);
			this.ProgressDetail.Name = "ProgressDetail";
			this.ProgressDetail.Size = new System.Drawing.Size(0, 13);
			this.ProgressDetail.TabIndex = 4;
			this.ProgressDetail.Visible = false;
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBtn.Location = new System.Drawing.Point(120, 70);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(182, 28);
			this.CancelBtn.TabIndex = 5;
			this.CancelBtn.Text = "Cancel";
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// descriptionBox
			// 
			this.descriptionBox.BackColor = System.Drawing.SystemColors.Window;
			this.descriptionBox.Location = new System.Drawing.Point(5, 53);
			this.descriptionBox.Multiline = true;
			this.descriptionBox.Name = "descriptionBox";
			this.descriptionBox.ReadOnly = true;
			this.descriptionBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.descriptionBox.Size = new System.Drawing.Size(426, 115);
			this.descriptionBox.TabIndex = 6;
			this.descriptionBox.Visible = false;
			// 
			// UpdateStandalone
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			// Starting size for the check screen; the update and book paths later resize the form
			// to fit the controls they show.
			this.ClientSize = new System.Drawing.Size(436, 108);
			// With no control box the form can only be left through its buttons or the code paths
			// that close it.
			this.ControlBox = false;
			this.Controls.Add(this.descriptionBox);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.ProgressDetail);
			this.Controls.Add(this.IntroLabel);
			this.Controls.Add(this.LaterBtn);
			this.Controls.Add(this.ProgressBar);
			this.Controls.Add(this.UpdateBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MinimumSize = new System.Drawing.Size(320, 50);
			this.Name = "UpdateStandalone";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Application Update";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
