/*
 * Checks for a newer release on a background worker and, on the UI thread, offers to download and
 * start it. CheckForUpdateAsync starts the worker and records the check time. CheckForUpdate tries
 * each address from the update file in turn, reads key=value lines from the first that answers,
 * compares the running version with the latest and minimum versions, and picks one of two
 * installer URLs. Message boxes are marshalled to the main form, and the silent flag hides only
 * the no-update and error messages, never the update offer.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Application = System.Windows.Forms.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using DialogResult = System.Windows.Forms.DialogResult;

namespace weldaTix
{
    /// <summary>
    /// Class to manage automated and manual updating of this application.
    /// </summary>
    internal class Updater
    {
        /// <summary>
        /// Checks for a new update via a queried server.
        /// </summary>
        /// <param name="silent">True if you want the method to execute quietly</param>
        public void CheckForUpdateAsync(bool silent)
        {
            // A new worker is created on each call; the silent flag travels as the worker argument
            // and is unboxed in CheckForUpdate.
            BackgroundWorker updateCheck = new BackgroundWorker();
            updateCheck.DoWork += new System.ComponentModel.DoWorkEventHandler(this.CheckForUpdate);
            updateCheck.RunWorkerAsync(silent);
            // The time is stored as soon as the worker starts, whether or not the check later
            // succeeds.
            Config.LastUpdate = DateTime.Now.ToLocalTime().Ticks;
        }

        private void CheckForUpdate(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The worker disposes itself at the start of its own handler; a failure here is
                // ignored so the check still runs.
                var worker = sender as BackgroundWorker;
                if (worker != null)
                    worker.Dispose();
            }
            catch { }

            // Each line of the update file is a candidate address.
            List<string> updateLocations = SafeIO.ReadAllLinesAsArraySafely(Macros.FilePaths.UpdateFile);
            string errorCode = "";
            bool silent = (bool)e.Argument;
            bool isErrored = true;
            DownloadResult dResult = null;

            try
            {
                // Addresses are tried in order, pausing half a second after each failure and
                // stopping at the first success, so dResult holds the result of the last attempt.
                foreach (string url in updateLocations)
                {
                    dResult = Http.DownloadPage(url, false);

                    if (dResult.Response == DownloadResponseResult.Success)
                        break;
                    else
                        System.Threading.Thread.Sleep(500);
                }
                
                if (dResult.Response == DownloadResponseResult.Success)
                {
                    // The body is read as newline-separated key=value lines; a response with fewer
                    // than four lines is rejected with errorCode 0x100002.
                    string[] versionData = dResult.HtmlOrError.Split('\n');

                    if (versionData.Length >= 4)
                    {
                        Version latest,
                            minSupported;

                        Version localVersion = new Version(Application.ProductVersion);

                        Uri updateUrl;
                        Uri minSupportedUpdateUrl;
                        Uri fullInstallationUrl;
                        Uri minInstallationUrl;

                        string latestVersion = "";
                        string minSupportedVersion = "";
                        string fullInstallationUrlString = "";
                        string minInstallationUrlString = "";


                        foreach (string s in versionData)
                        {
                            if (s.ToLower().StartsWith("latest="))
                                latestVersion = s.Split('=')[1];
                            else if (s.ToLower().StartsWith("min="))
                                minSupportedVersion = s.Split('=')[1];
                            else if (s.ToLower().StartsWith("fullinstallurl="))
                                fullInstallationUrlString = s.Split(new[] { '=' }, 2)[1];
                            else if (s.ToLower().StartsWith("mininstallurl="))
                                minInstallationUrlString = s.Split(new[] { '=' }, 2)[1];
                        }

                        // All four values must parse before any update decision; a missing key
                        // leaves an empty string, which fails here and gives errorCode 0x100003.
                        if (Version.TryParse(latestVersion, out latest) && Version.TryParse(minSupportedVersion, out minSupported) && Uri.TryCreate(minInstallationUrlString, UriKind.RelativeOrAbsolute, out minInstallationUrl) && Uri.TryCreate(fullInstallationUrlString, UriKind.RelativeOrAbsolute, out fullInstallationUrl))
                        {
                            // From here the check counts as successful, so no error box is shown
                            // even when no update is offered.
                            isErrored = false;
                            int updateCompareCurrent = localVersion.CompareTo(latest);
                            int updateCompareMin = localVersion.CompareTo(minSupported);

                            // Only a local version older than latest offers an update; an equal or
                            // newer version goes to the no-update branch.
                            if (updateCompareCurrent == -1) //-1 if lowerVersion, 0 if equal to version, 1 if greaterVersion
                            {
                                // At or below the minimum supported version the min installer URL
                                // is used, and above it the full one; for example, with min 1.3
                                // and latest 1.5, local 1.2 picks the min URL and local 1.4 picks
                                // the full URL.
                                if (updateCompareMin <= 0)
                                    updateUrl = minInstallationUrl;
                                else
                                    updateUrl = fullInstallationUrl;

                                if (updateUrl == null)
                                    errorCode = "0x100005";
                                else
                                {
                                    string updateMessage = string.Format("Update Available.\n\nCurrent:\t{0}\nAvailable:\t{1}\n\nApply Update?\n\nNote: weldaTix will be closed and restarted.", Application.ProductVersion, latestVersion);

                                    // The prompt runs on the main form's thread; on Yes the chosen
                                    // installer is started through EmbeddedExe and the main form
                                    // is closed, and a failed start throws before the form is
                                    // closed.
                                    ControlInvoker.InvokeOnUiThreadIfRequired(
                                        Program.MainForm, () =>
                                            {
                                                if (MessageBox.Show(updateMessage, "Check for Update", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                                {
                                                    string url = updateUrl.ToString();
                                                    if (!EmbeddedExe.RunUpdate(url))
                                                        throw new Exception("Running of embedded exe failed. Function: EmbeddedExe.RunUpdate()");
                                                        
                                                    Program.MainForm.Close();
                                                }
                                            });
                                }
                            }
                            else
                            {
                                if (!silent)
                                    ControlInvoker.InvokeOnUiThreadIfRequired(Program.MainForm, () => MessageBox.Show("No Update Available.", "Check for Update", MessageBoxButtons.OK, MessageBoxIcon.Asterisk));
                                // Returns early so the shared error message at the end is skipped.
                                return;
                            }
                        }
                        else
                            errorCode = "0x100003";
                    }
                    else
                        errorCode = "0x100002";
                }
                else
                    errorCode = "0x100001";
            }
            catch(Exception ex)
            {
                // An unexpected exception gets a code built from the exception's hash code instead
                // of a fixed value.
                errorCode = "0x" + ex.GetHashCode();
            }

            // Shown only for failures that left isErrored set, and only when not silent.
            if (isErrored && !silent)
            {
            	ControlInvoker.InvokeOnUiThreadIfRequired(Program.MainForm, () => MessageBox.Show(
	                "Couldn't download update information.\n\nIf the problem persists please post on welviNor support forum quoting code [" + errorCode + "]\n\nForum can be found at Forums->Announcements->weldaTix",
	                "Unable to Update",
	                MessageBoxButtons.OK,
	                MessageBoxIcon.Hand
	            ));
            }
        }
    }
}
