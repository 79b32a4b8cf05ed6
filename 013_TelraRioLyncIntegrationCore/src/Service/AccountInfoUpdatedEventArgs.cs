using System;

namespace TelraRio.LyncIntegration.Core.Service
{
    /// <summary>
    /// Carries the info that was just saved to the cache.
    /// </summary>
    public class AccountInfoUpdatedEventArgs : EventArgs
    {
        public AccountInfo AccountInfo { get; private set; }

        public AccountInfoUpdatedEventArgs(AccountInfo accountInfo)
        {
            this.AccountInfo = accountInfo;

        }
    }
}
