/*
 * Reports through WindowsVersionChecked whether the machine runs a Windows 10 build older than
 * 14393. Watch starts one background check: it reads the cached hardware info, simplifies the OS
 * name, compares the running build and raises the event once. Any failure is logged as a warning,
 * and then no event is raised.
 */
using System;
using System.Threading.Tasks;
using Miner.Model.Models.Mining;
using Miner.Utils;
using NLog;

namespace Miner.Utils
{
    /// <summary>Checks for outdated operating systems.</summary>
    public class WindowsVersionChecker
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public WindowsVersionChecker() { }

        /// <summary>Watches the hardware info indefinitely and reports if outdated OS is detected.</summary>
        public void Watch()
        {
            Task.Run(async () =>
            {  // NOTE: Prevents freezes.
                try
                {
                    var info = await HarwareInfoUtil.GetCachedHardwareInfo(false);
                    var osVersion = HarwareInfoUtil.TrySimplifyOsName(info.OsVersion);

                    // Only an OS name that simplifies to exactly "Windows 10" can be flagged. For
                    // example, build 10586 gives true, while build 14393 or any other OS gives
                    // false.
                    var needsUpdate = osVersion == "Windows 10" && Environment.OSVersion.Version.Build < 14393;  // NOTE: the build number of the Windows 10 Anniversary Edition.
                    // Raised on a thread-pool thread, so handlers that touch the UI must dispatch
                    // themselves.
                    WindowsVersionChecked?.Invoke(this, needsUpdate);
                }
                catch (Exception e)
                {
                    logger.Warn(e);
                }
            });
        }

        /// <summary>
        /// Event that is triggered with a boolean value which is true for outdated OS.
        /// </summary>
        public event EventHandler<bool> WindowsVersionChecked;
    }
}
