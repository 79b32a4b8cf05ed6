/*
 * Runs a self-update from an UpdateInfoExtended set beforehand, exposing status, progress and any
 * error as bindable properties. Update sets the Updating flag around StartUpdating. StartUpdating
 * downloads the releases (progress 0–50) and applies them (50–100). It then stops the miners,
 * schedules a restart into the new version and raises ClosingRequest so the host can close.
 * UpdateInfo must be set first, because it is read without a null check.
 */
using NLog;
using NuGet;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Miner
{
    public class UpdateModel : BindableBase
    {
        UpdateInfoExtended updateInfo;
        bool updating;
        UpdateStatus updateStatus;
        int updateProgress;
        Exception updateException;

        public UpdateInfoExtended UpdateInfo
        {
            get { return updateInfo; }
            set { SetProperty(ref updateInfo, value); }
        }

        public bool Updating
        {
            get { return updating; }
            set { SetProperty(ref updating, value); }
        }

        public UpdateStatus UpdateStatus
        {
            get { return updateStatus; }
            set { SetProperty(ref updateStatus, value); }
        }

        public int UpdateProgress
        {
            get { return updateProgress; }
            set { SetProperty(ref updateProgress, value); }
        }

        public Exception UpdateException
        {
            get { return updateException; }
            set { SetProperty(ref updateException, value); }
        }

        public event EventHandler ClosingRequest;
        protected void OnClosingRequest()
        {
            ClosingRequest?.Invoke(this, EventArgs.Empty);
        }

        public async Task Update()
        {
            Updating = true;
            await StartUpdating();
            Updating = false;
        }

        public async Task StartUpdating()
        {
            UpdateStatus = UpdateStatus.Downloading;
            UpdateProgress = 0;
            UpdateException = null;

            // Targets at 3.0.0 or above are not installed here. A web page opens instead and the
            // method returns with the status left at Downloading.
            if (updateInfo.VersionToUpdateTo >= SemanticVersion.Parse("3.0.0"))
            {
                Process.Start("https://selbera.example/beta3");
                return;
            }

            try
            {
                string lastVersionPath;
                using (var mgr = SquirrelUpdateUtil.UpdateManagerInstance())
                {
                    // Halves the download percent; 60 becomes 30.
                    await mgr.DownloadReleases(updateInfo.UpdateInfo.ReleasesToApply, x => UpdateProgress = x / 2);
                    UpdateStatus = UpdateStatus.Installing;
                    // The path that ApplyReleases returns is later handed to Program.Restart.
                    lastVersionPath = await mgr.ApplyReleases(updateInfo.UpdateInfo, x => UpdateProgress = 50 + x / 2);
                    UpdateStatus = UpdateStatus.Ready;
                    await Task.Delay(500);
                }

                // Miners are stopped only after the new release is applied and just before the
                // restart is scheduled.
                await Program.ShutdownMiners();
                Program.Restart(lastVersionPath);

                OnClosingRequest();
            }
            catch (Exception e)
            {
                // On failure ClosingRequest is not raised. Update still clears Updating, and the
                // status stays at Error.
                UpdateException = e;
                UpdateStatus = UpdateStatus.Error;
                logger.Warn(e);
            }
        }

        /// <summary>
        /// Resets the view to its starting state for another attempt; it does not stop a
        /// StartUpdating that is already running.
        /// </summary>
        public void Cancel()
        {
            UpdateException = null;
            UpdateStatus = UpdateStatus.Downloading;
            UpdateProgress = 0;
        }

        static Logger logger = LogManager.GetCurrentClassLogger();
        SettingsStorage Settings = SettingsStorage.Instance;
    }
}
