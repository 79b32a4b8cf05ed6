using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Iridium
{
    // Extension methods to pause and resume drawing of controls.
    public static class ControlExtensions
    {

        // Lock the Control Window
        [DllImport("user32.dll")]
        public static extern bool LockWindowUpdate(IntPtr hWndLock);


        // Suspends drawing of the control.
        public static void Suspend(this Control control)
        {
            // Only one window in the system can be locked at a time; locking another control
            // releases this one.
            LockWindowUpdate(control.Handle);
        }

        // Resumes the control.
        public static void Resume(this Control control)
        {
            // Passing a null handle unlocks whichever window is locked, not only this control.
            LockWindowUpdate(IntPtr.Zero);
        }

    }
}
