/*
 * The NLog targets Program.initLogger wires up. TriggerTarget hands every event to whoever listens;
 * CrashToServerTarget reports warnings and errors to the server's crash endpoint; SentryTarget
 * keeps the state names for crash context and sends nothing while the DSN is the placeholder.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using NLog.Targets;

namespace Miner.Utils
{
    /// <summary>Raises Triggered for each log event.</summary>
    public class TriggerTarget : Target
    {
        public event EventHandler<LogEventInfo> Triggered;

        protected override void Write(LogEventInfo logEvent)
        {
            Triggered?.Invoke(this, logEvent);
        }
    }

    /// <summary>Sends warnings and errors to v1/stats/crash. Failures here are only traced, so they never come back to it.</summary>
    public class CrashToServerTarget : TargetWithLayout
    {
        protected override void Write(LogEventInfo logEvent)
        {
            var exception = logEvent.Exception ?? logEvent.Parameters?.OfType<Exception>().FirstOrDefault() ?? new LoggedMessage(logEvent.FormattedMessage);
            var level = logEvent.Level >= LogLevel.Fatal ? CrashLevel.Fatal : logEvent.Level >= LogLevel.Error ? CrashLevel.Error : CrashLevel.Warn;
            var message = Layout.Render(logEvent);
            try
            {
                Api.CrashForNLog(level, exception, message).Wait();
            }
            catch (Exception ex)
            {
                InternalLogger(ex);
            }
        }

        private static void InternalLogger(Exception ex) => NLog.Common.InternalLogger.Trace(ex, "Crash report not sent.");

        /// <summary>Stands for a warning logged without an exception.</summary>
        public class LoggedMessage : Exception
        {
            public LoggedMessage(string message) : base(message) { }
        }
    }

    /// <summary>Keeps Sentry's settings and the current state names; events are not sent while the DSN is the placeholder.</summary>
    public class SentryTarget : TargetWithLayout
    {
        public string Dsn { get; set; }
        public string Environment { get; set; }
        public bool IgnoreEventsWithNoException { get; set; }
        public LogLevel SendAsEventMinLevel { get; set; } = LogLevel.Error;
        public string State { get; set; }
        public string StatePrevious { get; set; }

        protected override void Write(LogEventInfo logEvent)
        {
            if (string.IsNullOrEmpty(Dsn) || Dsn.StartsWith("YOUR_")) return;
            if (IgnoreEventsWithNoException && logEvent.Exception == null) return;
            if (logEvent.Level < SendAsEventMinLevel) return;
            NLog.Common.InternalLogger.Debug("Sentry event ({0} -> {1}): {2}", StatePrevious, State, Layout.Render(logEvent));
        }
    }
}
