using System;
using Newtonsoft.Json;

namespace TelraRio.LyncIntegration.Core.Service
{
    /// <summary>
    /// Keeps the account's company number and extension in the cache under "AccountInfo". The entry
    /// is cleared on revoke and refetched after each authentication.
    /// </summary>
    public class AccountService : ILyncIntegrationService, IAccountService
    {
        static readonly ILogger Log = LogFactory.GetLogger();

        const string AccountInfoCacheName = "AccountInfo";

        #region ILyncIntegrationService
        public string Name
        {
            get { return "AccountService"; }
        }

        /// <summary>
        /// PlatformService and CacheService must be set, and "AccountInfo" must be registered with
        /// the cache, or RetrieveCache throws before the events below are hooked.
        /// </summary>
        public void Initialize()
        {
            if (this.PlatformService.IsAuthenticated)
            {
                //Get account information.
                AccountInfo accountInfo = 
                    this.CacheService.RetrieveCache<AccountInfo>(AccountInfoCacheName);

                // The server is asked only when nothing is cached, and AccountInfoUpdated fires
                // only in that case. Fetch failures are logged so the handlers below still get
                // hooked.
                if (accountInfo == null)
                {
                    try
                    {
                        accountInfo = this.GetAccountInfoFromServer();
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error occurs when getting account information when authenticated!", ex);
                    }

                    if (accountInfo != null)
                    {
                        try
                        {
                            this.CacheService.SaveCache(AccountInfoCacheName, accountInfo);

                            if (this.AccountInfoUpdated != null)
                            {
                                this.AccountInfoUpdated(this, new AccountInfoUpdatedEventArgs(accountInfo));
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Error occurs when saving account info!", ex);
                        }
                    }
                }
            }
            else
            {
                this.ClearAccontInfo();
            }

            // The handlers are added on every call, so calling Initialize twice runs them twice.
            this.PlatformService.RevokeCompleted += (o, e) =>
            {
                this.ClearAccontInfo();
            };

            this.PlatformService.AuthenticateCompleted += (o, e) =>
            {
                this.UpdateAccountInfo();
            };

        }
        #endregion

        /// <summary>
        /// Replaces the cached info whenever the fetch succeeds. Errors are logged, never thrown,
        /// and the event fires only after the save succeeds.
        /// </summary>
        private void UpdateAccountInfo()
        {
            try
            {
                AccountInfo newAccountInfo = this.GetAccountInfoFromServer();

                if (newAccountInfo != null)
                {
                    this.CacheService.SaveCache(AccountInfoCacheName, newAccountInfo);

                    if (this.AccountInfoUpdated != null)
                    {
                        this.AccountInfoUpdated(this, new AccountInfoUpdatedEventArgs(newAccountInfo));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error occurs when updating account information!", ex);
            }
        }

        /// <summary>
        /// Makes two calls: "account/~" for the main number and id, then "account/~/extension/~"
        /// for the extension number, name and id. The raw JSON of each is kept. A field missing
        /// from the JSON comes back as a null string.
        /// </summary>
        private AccountInfo GetAccountInfoFromServer()
        {
            AccountInfo resultAccountInfo = new AccountInfo();

            //Get main company number.
            string resourceName = "account/~";

            string rawData = this.PlatformService.ApiCall(resourceName, null);

            dynamic accountInformation = JsonConvert.DeserializeObject(rawData);

            string mainNumber = accountInformation.mainNumber;
            string accountId = accountInformation.id;

            resultAccountInfo.MainCompanyNumber = mainNumber;
            resultAccountInfo.AccountId = accountId;
            resultAccountInfo.AccountRawData = rawData;

            //Get extension.
            resourceName = "account/~/extension/~";

            rawData = this.PlatformService.ApiCall(resourceName, null);

            dynamic extensionInformation = JsonConvert.DeserializeObject(rawData);

            string accountExtension = extensionInformation.extensionNumber;
            string accountName = extensionInformation.name;
            string extensionOwerId = extensionInformation.id;
            resultAccountInfo.Extension = accountExtension;
            resultAccountInfo.Name = accountName;
            resultAccountInfo.ExtensionOwnerId = extensionOwerId;
            resultAccountInfo.ExtensionRawData = rawData;

            return resultAccountInfo;
        }

        void ClearAccontInfo()
        {
            this.CacheService.ClearCache(AccountInfoCacheName);
        }

        /// <summary>
        /// Reads only the cache and returns null when nothing is cached. Throws when not
        /// authenticated.
        /// </summary>
        public AccountInfo GetAccountInfo()
        {
            if (this.PlatformService.IsAuthenticated)
            {
                return this.CacheService.RetrieveCache<AccountInfo>(AccountInfoCacheName);
            }
            else
            {
                throw new InvalidOperationException("Please sign in before invoking this method!");
            }
        }

        public IPlatformService PlatformService { get; set; }

        public ICacheService CacheService { get; set; }

        public event EventHandler<AccountInfoUpdatedEventArgs> AccountInfoUpdated;
    }
}
