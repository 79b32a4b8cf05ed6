/*
 * Registers the app to launch at login through the current user's Run registry key. The value is
 * named after the app and holds the quoted executable path, a space and the arguments. StartupUtil
 * exposes one static instance with the product name, executable path and startup argument, so a
 * launch from login can be detected by IsFromStartup. Constructing an instance rewrites any
 * existing entry so it points at the current executable.
 */
using NLog;
using System;
using System.Linq;
using Microsoft.Win32;

namespace Miner.Utils
{
    internal class StartupItem
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public static string FromStartupArgument = "--from-startup";
        private readonly string appName;
        private readonly string args;
        private readonly string executablePath;

        private RegistryKey createStartupRegistryKey()
        {
            // The key is opened writable so the setter can change it, and callers dispose it.
            return Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
        }

        public StartupItem(string appName, string executablePath, string args = "")
        {
            this.appName = appName;
            this.executablePath = executablePath;
            this.args = args;
            UpdatePath();
        }

        public bool Enabled
        {
            get
            {
                using (var key = createStartupRegistryKey())
                {
                    // Any value stored under the app name counts as enabled, whatever path it
                    // holds.
                    if (key.GetValue(appName) == null)
                        return false;
                    return true;
                }
            }
            set
            {
                try
                {
                    using (var key = createStartupRegistryKey())
                    {
                        if (!value)
                        {
                            // Passing false means no exception is thrown when there is no entry to
                            // delete.
                            key.DeleteValue(appName, false);
                        }
                        else
                        {
                            key.SetValue(appName, "\"" + executablePath + "\" " + args);
                        }
                    }
                }
                catch (UnauthorizedAccessException e)
                {
                    // Access denied is logged and the registry is left as it was.
                    logger.Info(e);
                }
            }
        }

        private void UpdatePath()
        {
            // The entry is rewritten only if one already exists, so constructing an instance never
            // turns startup on.
            if (Enabled)
                try
                {
                    using (var key = createStartupRegistryKey())
                    {
                        key.SetValue(appName, "\"" + executablePath + "\" " + args);
                    }
                }
                catch (UnauthorizedAccessException e)
                {
                    logger.Info(e);
                }
        }

        public static bool IsFromStartup
        {
            // Checks for an exact match against each command-line argument.
            get => Environment.GetCommandLineArgs().Contains(FromStartupArgument);
        }
    }

    public class StartupUtil
    {
        /// <summary>
        /// Created on first use of StartupUtil, which also refreshes any existing entry through the
        /// constructor.
        /// </summary>
        private static StartupItem startupItem = new StartupItem(
            System.Windows.Forms.Application.ProductName,
            System.Windows.Forms.Application.ExecutablePath.ToString(),
            StartupItem.FromStartupArgument);

        public static bool StartupEnabled
        {
            get => startupItem.Enabled;
            set => startupItem.Enabled = value;
        }
    }
}
