/*
 * Runs an action synchronously on the WPF application's UI thread, whatever thread calls it.
 */
using NLog;
using System;
using System.Windows;
using System.Windows.Threading;

namespace Miner.Utils
{
    /// <summary>Utils methods for dispatching code on the UI thread.</summary>
    public static class DispatchUtil
    {
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>Executes the action on the UI thread.</summary>
        /// <param name="action">action to execute</param>
        /// <example>DispatchUtil.Invoke(() => Label.Content = "Done");</example>
        public static void Invoke(Action action)
        {
            Application app = Application.Current;
            // Once the application object is gone, the action is dropped without running, so
            // callers cannot rely on it executing during shutdown.
            if (app == null) {
                logger.Warn("Application is already null (probably shutting down).");
                return;
            }

            Dispatcher dispatcher = app.Dispatcher;
            // When the caller is already on the UI thread, the action runs inline, so the call
            // stays synchronous in both branches.
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                // NOTE: Already on the UI thread.
                action.Invoke();
            }
            else
            {
                // Blocks the calling thread until the UI thread has run the action. Exceptions
                // thrown by the action come back to the caller.
                dispatcher.Invoke(action);
            }
        }
    }
}
