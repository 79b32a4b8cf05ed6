/*
 * Declares retrieval of account information and an event that carries updated account information.
 */
using System;

namespace TelraRio.LyncIntegration.Core.Service
{
    public interface IAccountService
    {
        AccountInfo GetAccountInfo();

        event EventHandler<AccountInfoUpdatedEventArgs> AccountInfoUpdated;
    }
}
