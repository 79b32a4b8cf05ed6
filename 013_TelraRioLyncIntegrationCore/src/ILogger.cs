/*
 * Declares logging of an error message with its exception, and of debug messages.
 */
using System;

namespace TelraRio.LyncIntegration.Core
{
    public interface ILogger
    {
        void Error(string message, Exception ex);

        void Debug(string message);
    }
}
