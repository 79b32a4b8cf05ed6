using System;
using System.Windows.Forms;

namespace weldaTix
{
    /// <summary>
    /// Runs an action on the thread that owns the control, synchronously, so callers can read what
    /// the action set right after the call.
    /// </summary>
    internal static class ControlInvoker
    {
        public static void InvokeOnUiThreadIfRequired(Control control, Action action)
        {
            if (control.InvokeRequired) control.Invoke(action);
            else action();
        }
    }
}
