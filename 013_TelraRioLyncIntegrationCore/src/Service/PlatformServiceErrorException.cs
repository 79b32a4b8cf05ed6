/*
 * Exception type for server-side errors; every constructor chains into the two-argument one, which
 * hands both values to Exception.
 */
using System;
namespace TelraRio.LyncIntegration.Core.Service
{
    public class PlatformServiceErrorException:Exception
    {
        /// <summary>
        /// Supplies a fixed default message and keeps the given cause as InnerException.
        /// </summary>
        public PlatformServiceErrorException(Exception innerException):this("Server returns errors.",innerException)
        {
            
        }

        /// <summary>
        /// InnerException stays null here.
        /// </summary>
        public PlatformServiceErrorException(string message)
            : this(message, null)
        {

        }

        public PlatformServiceErrorException(string message, Exception innerException)
            :base(message, innerException)
        {
            
        }
    }
}
