/*
 * Mutable holder for access and refresh tokens, raw authentication data and a user id.
 */
namespace TelraRio.LyncIntegration.Core.Service
{
    public class AuthenticationInfo
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        /// <summary>
        /// Expiry is kept as unparsed text.
        /// </summary>
        public string TokenExpireUtcTime { get; set; }

        public string AuthenticationRawData { get; set; }

        public string LyncUserId { get; set; }
    }
}
