/*
 * Holds per-browser UI state (title, loading flag, animation frame, zoom) and a helper that queues
 * work onto a control's thread.
 */
using System;
using System.Windows.Forms;

namespace Chromium.WebBrowser
{
    public class Bag
    {
        public string CurrentTitle = "";
        public bool IsLoading;
        public int LoadingAnimIndex;

        public MouseButtons LastMouseButton;
        public double zoom;

        private void DoInvoke(Control ctrl, Action act)
        {
            // BeginInvoke returns immediately, and errors from queuing are dropped; errors thrown
            // inside act surface later on the UI thread.
            try
            {
                ctrl.BeginInvoke(new MethodInvoker(() =>
                {
                    act();
                }));
            }
            catch (Exception)
            {
            }

        }

    }
}
