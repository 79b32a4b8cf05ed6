/*
 * Holds fixed string names for the cached authentication, account and update information entries.
 */
namespace TelraRio.LyncIntegration.Core
{
    public static class Constants
    {
        public const string CACHE_NAME_AUTHENTICATION_INFO = "AuthenticationInfo";
        public const string CACHE_NAME_ACCOUNT_INFO = "AccountInfo";
        public const string CACHE_NAME_UPDATE_INFO = "UpdateInfo";
    }
}
