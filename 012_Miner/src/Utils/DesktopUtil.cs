/*
 * Asks the Windows shell to refresh its icons with one SHChangeNotify call that passes no item
 * pointers. Any exception from the call is logged as a warning and not rethrown.
 */
using NLog;
using System;
using System.Runtime.InteropServices;

namespace Miner.Utils
{
    class DesktopUtil
    {
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        [DllImport("Shell32.dll")]
        private static extern int SHChangeNotify(int eventId, int flags, IntPtr item1, IntPtr item2);

        public static void RefreshIcons()
        {
            try
            {
                SHChangeNotify(0x08000000, 0x1000, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception e)
            {
                logger.Warn(e);
            }
        }
    }
}
