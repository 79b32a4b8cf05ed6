using System;
using System.ComponentModel;
using System.Threading;

namespace weldaTix {

    /// <summary>
    /// Runs a delegate once, after a delay, on the thread that owns invokeParent.
    /// </summary>
    internal static class DynTimer {
        public static void RunTimedDelegate(ISynchronizeInvoke invokeParent, Action del, int timeout, object[] args) {
            Timer m_Timer;
            // A period of Infinite stops repeats, and failures inside Invoke are swallowed.
            m_Timer =
                new Timer((a) => {
                    try {
                        invokeParent.Invoke(del, args);
                        m_Timer = null;
                    } catch { }
                }, null, timeout, Timeout.Infinite);

        }
        public static void RunTimedDelegate(ISynchronizeInvoke invokeParent, Action del, int timeout) {
            RunTimedDelegate(invokeParent, del, timeout, null);
        }
    }
} // end of Namespace weldaTix
