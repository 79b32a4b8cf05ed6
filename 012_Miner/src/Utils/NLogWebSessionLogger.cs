/*
 * Forwards Neutronium web session messages to NLog, but only the first message of each kind per
 * process. Each Error and Info overload, and WebBrowserError, has its own static flag that is set
 * after its first log, and later calls return at once. Debug and browser console messages are
 * dropped.
 */
using System;
using Neutronium.Core;
using Neutronium.Core.WebBrowserEngine.Window;
using NLog;

namespace Miner.Utils
{
    internal class NLogWebSessionLogger : IWebSessionLogger
    {
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These flags are static, so the once-only limit spans every instance. The string and
        /// delegate overloads have separate flags, so a string error does not block the first
        /// delegate error.
        /// </summary>
        static bool error1 = false;
        static bool error2 = false;
        static bool info1 = false;
        static bool info2 = false;
        static bool webBrowserError = false;
        public void Debug(Func<string> information) { }

        public void Debug(string information) { }

        public void Error(string information)
        {
            if (error1) return;
            logger.Error(information);
            error1 = true;
        }

        public void Error(Func<string> information)
        {
            if (error2) return;
            // The delegate is evaluated only when its message will actually be logged.
            logger.Error(information());
            error2 = true;
        }

        public void Info(string information)
        {
            if (info1) return;
            logger.Info(information);
            info1 = true;
        }

        public void Info(Func<string> information)
        {
            if (info2) return;
            logger.Info(information());
            info2 = true;
        }

        public void LogBrowser(ConsoleMessageArgs information, Uri url) { }

        public void WebBrowserError(Exception exception, Action cancel)
        {
            if (webBrowserError) return;
            logger.Error(exception);
            webBrowserError = true;
        }
    }
}
