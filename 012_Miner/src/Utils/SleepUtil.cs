/*
 * Keeps the system awake while mining and restores the previous execution state afterwards. A
 * static flag makes repeated calls harmless, so PreventSleep and AllowSleep can each be called
 * more than once.
 */
using System.Runtime.InteropServices;

namespace Miner.Utils
{
    class SleepUtil
    {
        private static uint savedExecutionState;
        private static bool sleepPrevented = false;

        public static void PreventSleep()
        {
            if (sleepPrevented == false)
            {
                // ES_CONTINUOUS keeps the request in force until it is changed. The call returns
                // the previous state, which is saved so AllowSleep can restore it. This state
                // belongs to the calling thread, so AllowSleep should run on the same thread.
                savedExecutionState = NativeMethods.SetThreadExecutionState(
                    NativeMethods.ES_CONTINUOUS
                    | NativeMethods.ES_SYSTEM_REQUIRED
                );

                sleepPrevented = true;
            }
        }

        public static void AllowSleep()
        {
            if (sleepPrevented == true)
            {
                // Puts back the state saved by PreventSleep rather than clearing every flag.
                NativeMethods.SetThreadExecutionState(savedExecutionState);
                sleepPrevented = false;
            }
        }

        internal static class NativeMethods
        {
            // Import SetThreadExecutionState Win32 API and necessary flags
            [DllImport("kernel32.dll")]
            public static extern uint SetThreadExecutionState(uint esFlags);

            public const uint ES_CONTINUOUS = 0x80000000;
            public const uint ES_SYSTEM_REQUIRED = 0x00000001;
        }
    }
}
