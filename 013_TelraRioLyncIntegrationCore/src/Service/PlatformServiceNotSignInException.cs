/*
 * Exception raised when a call needs a signed-in user; it carries only a fixed message and no
 * inner exception.
 */
using System;

namespace TelraRio.LyncIntegration.Core.Service
{
    public class PlatformServiceNotSignInException:Exception
    {
        public PlatformServiceNotSignInException() : base("Could not invoke the method without an user signed in.")
        {

        }
    }
}
