using System;

namespace TelraRio.LyncIntegration.Core.Service
{
    public class ZoomServiceErrorException : Exception
    {
        /// <summary>
        /// This uses a fixed message. Use the other constructor to keep a specific message.
        /// </summary>
        public ZoomServiceErrorException(Exception innerException)
            : this("Zoom server returns error.", innerException)
        {
        }

        /// <summary>
        /// Keeps the server's error message; without one the fixed message is used.
        /// </summary>
        public ZoomServiceErrorException(String message)
            : this(message ?? "Zoom server returns error.", null)
        {
        }

        public ZoomServiceErrorException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
