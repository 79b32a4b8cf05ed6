// WindowUtil: user32 window lookup and messages for the watchdog's dialog clicker (missing from the first commit;
// written from its callers). Under Mono the user32 calls reach stubs/win32 through App.config's dllmap.
using System;
using System.Runtime.InteropServices;

namespace Quabetra.Pdd.Utils
{
    public static class WindowUtil
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);

        /// <summary>
        /// 父窗口的第 index 个子窗口（从 1 开始），没有时返回 IntPtr.Zero
        /// </summary>
        public static IntPtr FindWindowByIndex(IntPtr parent, int index)
        {
            IntPtr child = IntPtr.Zero;
            for (int i = 0; i < index; i++)
            {
                child = FindWindowEx(parent, child, null, null);
                if (child == IntPtr.Zero) break;
            }
            return child;
        }
    }
}
