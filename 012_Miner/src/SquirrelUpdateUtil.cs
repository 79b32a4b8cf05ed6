/*
 * Static helpers around Squirrel's UpdateManager: update checks, install, update and uninstall
 * hooks, and a one-time elevated setup. CheckForUpdate reads channel data from the API, picks beta
 * or stable according to settings, and sets the static UpdateSource. Every UpdateManagerInstance
 * call uses that source, so the check must run before the other update calls. HandleEvents routes
 * Squirrel lifecycle callbacks to shortcut, registry and miner-folder work. AdminSetupIfNeeded
 * relaunches the app elevated with a flag. That run removes an older installation, adds firewall
 * rules for the miner executables and records completion in settings.
 */
using Miner.Models;
using Miner.Utils;
using Microsoft.Win32;
using NLog;
using NuGet;
using Squirrel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Miner
{
    class SquirrelUpdateUtil
    {
        public static async Task<UpdateInfoExtended> CheckForUpdate()
        {
            // Read once so the source, version and changelog all come from the same channel.
            bool useBetaChannel = Settings.UseBetaChannel;

            VersionResponse channelsInfo = await Api.LastVersion();
            VersionRecord betaChannel = channelsInfo.beta;
            VersionRecord releaseChannel = channelsInfo.stable;

            NuGet.SemanticVersion lastInBetaChannel = NuGet.SemanticVersion.Parse(betaChannel.version);
            NuGet.SemanticVersion lastInReleaseChannel = NuGet.SemanticVersion.Parse(releaseChannel.version);
            // Side effect: sets the source that every later UpdateManagerInstance call uses.
            UpdateSource = useBetaChannel ? betaChannel.url : releaseChannel.url;
            NuGet.SemanticVersion versionToUpdateTo = useBetaChannel ? lastInBetaChannel : lastInReleaseChannel;
            string changelog = useBetaChannel ? betaChannel.changelog : releaseChannel.changelog;
            // True only when the beta channel is chosen and beta is strictly ahead of stable. If
            // beta and stable are both 2.1.0, it is false.
            bool isBeta = useBetaChannel && lastInBetaChannel > lastInReleaseChannel;
            
            NuGet.SemanticVersion currentVersion = NuGet.SemanticVersion.Parse(CurrentVersion());

            // Nothing newer is available, so only the miner pack version is filled in; UpdateInfo
            // stays null and VersionToUpdateTo keeps its default.
            if (versionToUpdateTo <= currentVersion)
            {
                return new UpdateInfoExtended
                {
                    MinerPackVersion = channelsInfo.miner_pack_version
                };
            }

            using (UpdateManager mgr = UpdateManagerInstance())
            {
                UpdateInfo updateInfo = null;
                try
                {
                    // If Squirrel fails, the error is logged at debug level. The result then
                    // carries a target version with a null UpdateInfo.
                    updateInfo = await mgr.CheckForUpdate(false, null);
                }
                catch (Exception e)
                {
                    logger.Debug(e);
                }

                return new UpdateInfoExtended
                {
                    UpdateInfo = updateInfo,
                    VersionToUpdateTo = versionToUpdateTo,
                    IsBeta = isBeta,
                    Changelog = changelog,
                    MinerPackVersion = channelsInfo.miner_pack_version
                };
            }
        }

        public static async Task DownloadReleases(IEnumerable<ReleaseEntry> releaseEntryies, Action<int> progress)
        {
            using (UpdateManager mgr = UpdateManagerInstance())
            {
                await mgr.DownloadReleases(releaseEntryies, progress);
            }
        }

        /// <summary>
        /// Path is the folder that ApplyReleases returns; the executable name is appended to it.
        /// </summary>
        public static void Restart(string path = null)
        {
            string lastVersionExePath = null;
            if (path != null)
            {
                try
                {
                    using (UpdateManagerInstance())
                    {
                        lastVersionExePath = Path.Combine(path, "Selbera.exe");
                    }
                }
                catch (Exception e)
                {
                    logger.Warn(e);
                }
            }

            // Asks Squirrel to relaunch the app once the current process exits.
            UpdateManager.RestartAppWhenExited(lastVersionExePath);
        }

        public static UpdateManager UpdateManagerInstance()
        {
            // UpdateSource is null until CheckForUpdate has run.
            return new UpdateManager(UpdateSource, null, null, null);
        }

        public static void HandleEvents()
        {
            try
            {
                using (UpdateManager mgr = UpdateManagerInstance())
                {
                    // The first two positional callbacks are the initial-install and update hooks.
                    // Any exception from them is logged by the catch below.
                    SquirrelAwareApp.HandleEvents(
                        v => OnInitialInstall(mgr, v),
                        v => OnAppUpdate(mgr, v),
                        onAppUninstall: v => OnAppUninstall(mgr, v),
                        onFirstRun: () => OnFirstRun(mgr));
                }
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }
        }

        private static void OnInitialInstall(UpdateManager mgr, Version v)
        {
            // On a 32-bit OS the install hook does nothing, so no shortcuts or registry cleanup
            // happen.
            if (!Environment.Is64BitOperatingSystem)
            {
                return;
            }

            // Clears the miners version that MinersDownloadModel records after a successful
            // extraction.
            Settings.InstalledMinersVersion = null;

            // Other running instances are killed before shortcuts and registry values are touched.
            KillOldVersion();
            mgr.CreateShortcutForThisExeFixed();
            RemoveObsoleteRegistryValues();
            DesktopUtil.RefreshIcons();
        }

        private static void OnAppUpdate(UpdateManager mgr, Version v)
        {
            mgr.CreateShortcutForThisExeFixed();
            // Unlike the install hook, the update hook also re-creates the uninstaller registry
            // entry.
            mgr.CreateUninstallerRegistryEntry();
            RemoveObsoleteRegistryValues();
            DesktopUtil.RefreshIcons();
        }

        private static void OnAppUninstall(UpdateManager mgr, Version v)
        {
            // Blocks until the miners stop, so their executables are not running when their folder
            // is deleted.
            Program.ShutdownMiners().Wait();

            mgr.RemoveShortcutForThisExeFixed();
            UninstallRemoveRegistryValues();
            // Deletes the whole ApplicationData\ProductName folder, which is where the miner
            // archive is extracted.
            RemoveMiners();
        }

        private static void OnFirstRun(UpdateManager mgr)
        {
            logger.Info("Installed Selbera " + Program.ShortVersion(Application.ProductVersion));
            Program.SendRavenReportFromJs = true;
        }

        private static void RemoveMiners()
        {
            try
            {
                if (Directory.Exists(MinersPath))
                {
                    Directory.Delete(MinersPath, true);
                }
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }
        }

        private static void UninstallRemoveRegistryValues()
        {
            // Current settings values under the app's HKCU key that uninstall removes.
            RemoveSoftwareSelberaValues(new string[]
            {
                "FirstRunStorageFlag",
                "AuthTokenStorageKey",
                "EmailStorageKey",
                "BenchmarkResultV30Key",
                "MiningSettingsV4Key",
                "InstalledLanguage",
                "InstalledMinersVersionKey",
                "RequiredMinersVersionKey",
            });
        }

        private static void RemoveObsoleteRegistryValues()
        {
            // Settings names left over from earlier formats, cleared on every install and update.
            // Names already gone cost nothing, because DeleteValue is called without throwing on a
            // missing value.
            RemoveSoftwareSelberaValues(new string[] {
                "miningSettings.eth_gpu.epool",
                "miningSettings.eth_gpu.ewal",
                "miningSettings.eth_gpu.other_args",
                "miningSettings.eth_gpu.worker_id",

                "miningSettings.exp_gpu.epool",
                "miningSettings.exp_gpu.ewal",
                "miningSettings.exp_gpu.other_args",
                "miningSettings.exp_gpu.worker_id",

                "miningSettings.xmr_cpu.other_args",
                "miningSettings.xmr_cpu.pass",
                "miningSettings.xmr_cpu.pool",
                "miningSettings.xmr_cpu.wallet",
                "miningSettings.xmr_cpu.worker_id",

                "miningSettings.xmr_gpu_amd.other_args",
                "miningSettings.xmr_gpu_amd.pass",
                "miningSettings.xmr_gpu_amd.pool",
                "miningSettings.xmr_gpu_amd.wallet",
                "miningSettings.xmr_gpu_amd.worker_id",

                "miningSettings.xmr_gpu_nvidia.other_args",
                "miningSettings.xmr_gpu_nvidia.pass",
                "miningSettings.xmr_gpu_nvidia.pool",
                "miningSettings.xmr_gpu_nvidia.wallet",
                "miningSettings.xmr_gpu_nvidia.worker_id",


                "MiningSettingsSavedFlag",

                "MiningSettingsKey",
                "MiningSettingsV2Key",
                "MiningSettingsV3Key",

                "BenchmarkResultSavedFlag",

                "Nvidia2GbOrLessFlag",
                "Nvidia2GbOrMoreFlag",

                "BenchmarkEthGpuCuda80MinerWorksFlag",
                "BenchmarkEthGpuMinerWorksFlag",
                "BenchmarkExpGpuMinerWorksFlag",

                "BenchmarkResultKey",
                "BenchmarkResultV2Key",
                "BenchmarkResultV3Key",
                "BenchmarkResultV4Key",
                "BenchmarkResultV5Key",
                "BenchmarkResultV6Key",
                "BenchmarkResultV7Key",
                "BenchmarkResultV8Key",
                "BenchmarkResultV9Key",
                "BenchmarkResultV10Key",
                "BenchmarkResultV11Key",
                "BenchmarkResultV12Key",
                "BenchmarkResultV13Key",
                "BenchmarkResultV14Key",
                "BenchmarkResultV15Key",
                "BenchmarkResultV16Key",
                "BenchmarkResultV17Key",
                "BenchmarkResultV18Key",
                "BenchmarkResultV19Key",
                "BenchmarkResultV20Key",
                "BenchmarkResultV21Key",
                "BenchmarkResultV22Key",
                "BenchmarkResultV23Key",
                "BenchmarkResultV24Key",
                "BenchmarkResultV25Key",
                "BenchmarkResultV26Key",
                "BenchmarkResultV27Key",
                "BenchmarkResultV28Key",
                "BenchmarkResultV29Key",

                "BenchmarkXmrCpuMinerWorksFlag",
                "BenchmarkXmrGpuAmdMinerWorksFlag",
                "BenchmarkXmrGpuNvidiaMinerWorksFlag"
            });
        }

        private static void RemoveSoftwareSelberaValues(string[] valuesToRemove)
        {
            foreach (var valueToRemove in valuesToRemove)
            {
                try
                {
                    // The key is reopened for every value, so one failure only skips that value,
                    // with a warning.
                    using (var rk = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
                    using (var rk2 = rk.OpenSubKey(SoftwareSelberaKey, true))
                    {
                        // The false argument makes an absent value a no-op instead of an
                        // exception.
                        rk2.DeleteValue(valueToRemove, false);
                    }
                }
                catch (Exception e)
                {
                    logger.Warn(e);
                }
            }
        }

        public static string CurrentVersion()
        {
            return Program.ShortVersion(Application.ProductVersion);
        }

        /// <summary>
        /// Returns the OS bitness. On 32-bit it first shows a message, schedules a silent uninstall
        /// through RunOnceUtil and removes the uninstaller entry. Every error on that path is
        /// swallowed.
        /// </summary>
        public static bool Is64Bit()
        {
            bool is64Bit = Environment.Is64BitOperatingSystem;
            try
            {
                if (!is64Bit)
                {
                    MessageBox.Show(Strings.OnlyOnTheseArchitectures);
                    // The manager is built only to get RootAppDirectory and to remove the
                    // uninstaller registry entry.
                    using (var mgr = new UpdateManager("", "Selbera", null, null))
                    {
                        RunOnceUtil.RunOnce("\"" + Path.Combine(mgr.RootAppDirectory, "Update.exe") + "\" --uninstall --silent");
                        mgr.RemoveUninstallerRegistryEntry();
                    }
                }
            }
            catch (Exception) { }
            return is64Bit;
        }

        public static void KillOldVersion()
        {
            try
            {
                var currentProcId = Process.GetCurrentProcess().Id;
                // Matches by process name and skips the current process id. An exception from any
                // Kill leaves the loop, so the remaining processes are not killed.
                var processes = Process.GetProcessesByName(@"Selbera").Where(p => p.Id != currentProcId);
                foreach (var process in processes)
                {
                    process.Kill();
                }
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }
        }


        public static string PerformAdminSetup = "--perform-admin-setup";


        /// <summary>
        /// Returns false when the current process should carry on: either it is the elevated setup
        /// run or setup is already done. Returns true when it tried to start an elevated copy, even
        /// if that start failed.
        /// </summary>
        public static bool AdminSetupIfNeeded()
        {
            if (((IList<string>)Environment.GetCommandLineArgs()).Contains(PerformAdminSetup))
            {
                try
                {
                    AdminSetup();
                }
                catch (Exception e)
                {
                    logger.Warn(e);
                }

                return false;
            }

            // it's been checked above that performAdminSetup == false
            // so if isAdminSetupDone == true, nothing's left to to
            // if the benchmark's passed, we could complete admin setup silently without Selbera being elevated
            if (IsAdminSetupDone())
            {
                return false;
            }

            try
            {
                var process = new Process();
                // Relaunches this same executable with the setup flag. The "runas" verb requests
                // elevation, and it only takes effect with UseShellExecute set to true.
                process.StartInfo = new ProcessStartInfo(Assembly.GetEntryAssembly().Location, PerformAdminSetup);
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.Verb = "runas";
                process.Start();
                return true;
            }
            catch (Exception e)
            {
                // Declining the elevation prompt makes Start throw; that lands here, and the
                // method still returns true.
                logger.Warn(e);
                return true;
            }
        }

        public static void AdminSetup()
        {
            // Both steps catch their own errors, so AdminSetupDone is set even when individual
            // steps failed.
            RemoveOldInstallation();
            AddFirewallRules();
            Settings.AdminSetupDone = true;
        }

        public static string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        public static string OldUninstallSubkey = @"{C0A46508-099D-48C1-9A88-35DDC5937ED2}_is1";
        /// <summary>
        /// The trailing backslash is part of the subkey path used in RemoveSoftwareSelberaValues.
        /// </summary>
        public static string SoftwareSelberaKey = @"SOFTWARE\Selbera\Selbera\";

        static bool OldUninstallKeyAbsent()
        {
            // Looks in the 32-bit HKLM view. A read error is logged and treated as the key being
            // absent.
            try
            {
                using (var rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var rk2 = rk.OpenSubKey(UninstallKey + "\\" + OldUninstallSubkey))
                {
                    if (rk2 == null)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                logger.Warn(e);

            }

            return true;
        }

        private static void RemoveOldInstallation()
        {
            // kill miner
            try
            {
                KillOldVersion();
                // Blocks until the miners have stopped, before their shortcuts and folders are
                // removed.
                Program.ShutdownMiners().Wait();
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }

            // remove uninstall key
            try
            {
                using (var rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var rk2 = rk.OpenSubKey(UninstallKey, true))
                {
                    // The false argument means a subkey that is already gone does not throw.
                    rk2.DeleteSubKey(OldUninstallSubkey, false);
                }
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }

            // remove shortcut
            try
            {
                var shortcutPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu),
                    "Programs",
                    "Selbera.lnk"
                );
                if (File.Exists(shortcutPath))
                {
                    File.Delete(shortcutPath);
                }
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }


            // remove desktop shortcut
            try
            {
                var desktopShortcutPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory),
                    "Selbera.lnk"
                );
                if (File.Exists(desktopShortcutPath))
                {
                    File.Delete(desktopShortcutPath);
                }
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }

            // create shortcuts
            try
            {
                using (var mgr = UpdateManagerInstance())
                {
                    mgr.CreateShortcutForThisExeFixed(true);
                }
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }

            // remove program folder
            try
            {
                var oldPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                    "Selbera"
                );
                if (Directory.Exists(oldPath))
                {
                    // Recursive delete of the old program folder under Program Files (x86).
                    Directory.Delete(oldPath, true);
                }
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }
        }

        private static void AddFirewallRules()
        {
            try
            {
                var minersPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Selbera");

                // Indices 0 to 10 inclusive give 11 rules, with the index in both the rule name
                // and the executable path. Each rule is deleted before it is added, so a rerun
                // does not stack duplicate rules with the same name.
                for (int i = 0; i <= 10; i++)
                {
                    ExecuteShellCommand("netsh", $"advfirewall firewall delete rule name = \"selbera{i} in\"");
                    ExecuteShellCommand("netsh", $"advfirewall firewall add rule name = \"selbera{i} in\" program = \"{minersPath}\\selbera{i}\\selbera{i}.exe\" dir=in action=allow enable=yes");
                }
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }
        }

        private static void ExecuteShellCommand(string fileName, string command)
        {
            var process = new Process();
            process.StartInfo = new ProcessStartInfo(fileName, command);
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.UseShellExecute = true;
            process.Start();
            // Waits at most one second per command, so the 22 netsh calls take at most about 22
            // seconds; the exit code is not checked.
            process.WaitForExit(1000);
        }

        static public bool IsAdminSetupDone()
        {
            // Both conditions must hold: the old uninstall key is gone, and either setup was
            // recorded or a benchmark result exists. While the old key is still present this
            // returns false, even if AdminSetupDone is true.
            return OldUninstallKeyAbsent() && (Settings.AdminSetupDone || Settings.BenchmarkResult != null);
        }

        public static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        static SettingsStorage Settings = SettingsStorage.Instance;
        /// <summary>
        /// Same folder as MinersDownloadModel.BASE_PATH; RemoveMiners deletes it on uninstall.
        /// </summary>
        public static string MinersPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName);
        /// <summary>
        /// Set only by CheckForUpdate; it stays null until then.
        /// </summary>
        public static string UpdateSource = null;
    }
}
