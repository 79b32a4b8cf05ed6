// Stand-in for Neutronium's relay commands and web-session logger interface (Neutronium is not
// served). The commands run their action when the view executes them; the HTML view itself is
// not hosted.
using System;

namespace Neutronium.MVVMComponents
{
    /// <summary>A command the view can execute without an argument.</summary>
    public interface ISimpleCommand
    {
        void Execute();
    }

    /// <summary>A command the view can execute with an argument.</summary>
    public interface ISimpleCommand<in T>
    {
        void Execute(T argument);
    }
}

namespace Neutronium.MVVMComponents.Relay
{
    public class RelaySimpleCommand : ISimpleCommand
    {
        private readonly Action _Do;

        public RelaySimpleCommand(Action doAction)
        {
            _Do = doAction ?? throw new ArgumentNullException(nameof(doAction));
        }

        public void Execute() => _Do();
    }

    public class RelaySimpleCommand<T> : ISimpleCommand<T>
    {
        private readonly Action<T> _Do;

        public RelaySimpleCommand(Action<T> doAction)
        {
            _Do = doAction ?? throw new ArgumentNullException(nameof(doAction));
        }

        public void Execute(T argument) => _Do(argument);
    }
}

namespace Neutronium.Core.WebBrowserEngine.Window
{
    /// <summary>A console message the browser reports, with where it came from.</summary>
    public class ConsoleMessageArgs : EventArgs
    {
        public ConsoleMessageArgs(string message, string source, int line)
        {
            Message = message;
            Source = source;
            Line = line;
        }

        public string Message { get; }
        public string Source { get; }
        public int Line { get; }
    }
}

namespace Neutronium.Core
{
    using Neutronium.Core.WebBrowserEngine.Window;

    /// <summary>Receives the log messages of a web session.</summary>
    public interface IWebSessionLogger
    {
        void Debug(Func<string> information);
        void Debug(string information);
        void Error(string information);
        void Error(Func<string> information);
        void Info(string information);
        void Info(Func<string> information);
        void LogBrowser(ConsoleMessageArgs information, Uri url);
        void WebBrowserError(Exception exception, Action cancel);
    }
}
