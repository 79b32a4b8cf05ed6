// Stand-in for Neutronium's relay commands and web-session logger interface (Neutronium is not
// served). The commands run their action when the view executes them; the HTML view itself is
// not hosted.
using System;

namespace Neutronium.MVVMComponents.Relay
{
    public class RelaySimpleCommand
    {
        private readonly Action _Do;

        public RelaySimpleCommand(Action doAction)
        {
            _Do = doAction;
        }

        public void Execute() => _Do();
    }

    public class RelaySimpleCommand<T>
    {
        private readonly Action<T> _Do;

        public RelaySimpleCommand(Action<T> doAction)
        {
            _Do = doAction;
        }

        public void Execute(T argument) => _Do(argument);
    }
}

namespace Neutronium.Core.WebBrowserEngine.Window
{
    /// <summary>A console message the browser reports (the logger ignores its content).</summary>
    public class ConsoleMessageArgs : EventArgs
    {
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
