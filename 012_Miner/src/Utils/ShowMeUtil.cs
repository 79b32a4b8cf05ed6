/*
 * Posts a named window message to every top-level window, so an instance already running can
 * recognise it and bring its window forward. Registering the same name gives the same message id
 * in every process, which lets sender and receiver agree.
 */
using System;
using System.Runtime.InteropServices;

namespace Miner.Utils
{
    class ShowMeUtil
    {
        public static void ShowRunningInstanceWindow()
        {
            // PostMessage queues the message and returns without waiting, and its result is
            // ignored here.
            NativeMethods.PostMessage(
                (IntPtr) NativeMethods.HWND_BROADCAST,
                NativeMethods.WM_SHOWME,
                IntPtr.Zero,
                IntPtr.Zero);
        }

        public class NativeMethods
        {
            public const int HWND_BROADCAST = 0xffff;

            /// <summary>
            /// Registered once, when the class is first used; the same string always maps to the
            /// same id within a session.
            /// </summary>
            public static readonly int WM_SHOWME =
                NativeMethods.RegisterWindowMessage("WM_SHOWME");

            [DllImport("user32")]
            public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

            [DllImport("user32")]
            public static extern int RegisterWindowMessage(string message);
        }
    }
}
