/*
 * Stores a command under the current user's RunOnce registry key as the value SelberaUninstall;
 * Windows runs it at that user's next logon. Calling again overwrites the same value.
 */
using Microsoft.Win32;
using NLog;
using System;

namespace Miner.Utils
{
    class RunOnceUtil
    {
        static private RegistryKey createRunOnceRegistryKey()
        {
            return Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", true);
        }

        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        public static void RunOnce(string command)
        {
            try
            {
                // Only access-denied errors are caught, and they are logged at Info level; any
                // other exception reaches the caller.
                using (var key = createRunOnceRegistryKey())
                {
                    key.SetValue("SelberaUninstall", command);
                }
            }
            catch (UnauthorizedAccessException e)
            {
                logger.Info(e);
            }
        }
    }
}
