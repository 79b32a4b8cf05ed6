/*
 * Manages OAuth-style sign-in to a REST platform for the current Lync user and makes authenticated
 * GET calls on that user's behalf. Initialize must run first: it reads configuration, builds the
 * HTTP client, Basic credentials and AuthURL, then settles the sign-in state from the cache.
 * Authenticate exchanges a callback code for tokens, the RefreshToken overloads renew them, and
 * Revoke or RevokeAndClear discard them. All of these share one cached AuthenticationInfo entry
 * under the key "AuthenticationInfo" and the IsAuthenticated flag. ApiCall reads that flag and the
 * cached access token.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using RestSharp;

namespace TelraRio.LyncIntegration.Core.Service
{
    public class PlatformService : IPlatformService, ILyncIntegrationService
    {
        /// <summary>
        /// Configuration values below are null until Initialize fills them, so any request built
        /// before then lacks its base URL, client id or credentials.
        /// </summary>
        private string PLATFORM_URL;
        private string CONTENT_TYPE;
        private string PLATFORM_URL_AUTH;
        private string CLIENT_ID;
        private string BRAND_ID;
        private string REDIRECT_URL;
        /// <summary>
        /// Base64 of "CLIENT_ID:secret", sent after "Basic " in the Authorization header of token
        /// refresh and revoke requests.
        /// </summary>
        private string APPLICATION_KEY_SECRET;
        private static readonly ILogger Log = LogFactory.GetLogger();
        /// <summary>
        /// Static, so one lock is shared by every instance and Authenticate and Revoke never
        /// overlap anywhere in the process.
        /// </summary>
        private static object locker = new object();
        /// <summary>
        /// Created once in Initialize with PLATFORM_URL as base, so the request paths
        /// "oauth/token", "oauth/revoke" and "v1.0/..." are relative to it.
        /// </summary>
        private RestClient _client;

        public ICacheService CacheService { get; set; }
        public ILyncProxy LyncProxy { get; set; }

        public string AuthURL { get; private set; }
        public string RedirectURL
        {
            get
            {
                return REDIRECT_URL;
            }
        }

        /// <summary>
        /// Set true after a successful authenticate or refresh, or when a cached token is still
        /// valid at a check; set false whenever the cache is cleared or found empty.
        /// </summary>
        public bool IsAuthenticated { get; private set; }

        /// <summary>
        /// Return the auth information stored in the cache
        /// </summary>
        /// <returns></returns>
        public AuthenticationInfo GetAuthenticationInfo()
        {
            // Cache failures are logged and wrapped, while an empty cache raises the not-signed-in
            // exception, so callers can tell the two apart.
            AuthenticationInfo info = null;
            try
            {
                info = this.CacheService.RetrieveCache<AuthenticationInfo>("AuthenticationInfo");
            }
            catch (Exception e)
            {
                Log.Error("Error occurs when retrieving cache!", e);
                throw new PlatformServiceErrorException("Error occurs when retrieving cache!", e);
            }
            if (info == null)
            {
                throw new PlatformServiceNotSignInException();
            }

            return info;

        }

        /// <summary>
        /// Request authentication using the authorization request callback code
        /// </summary>
        /// <param name="authCode"></param>
        public void Authenticate(string authCode)
        {
            // only one authentication could be accepted at the same time
            lock (locker)
            {
                // A second call while already authenticated does nothing and does not throw, even
                // with a new code.
                if (!IsAuthenticated)
                {
                    // Captured before the request so the stored tokens are tied to the Lync user
                    // who was signed in when authentication began.
                    string lyncUserId = this.ApplicationEnvironment.LyncUserId;
                    RestRequest request = CreateAuthenticationRequest(authCode);
                    IRestResponse response = _client.Execute(request);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        try
                        {
                            dynamic result = JsonConvert.DeserializeObject(response.Content);
                            string accessToken = result.access_token;
                            string refreshToken = result.refresh_token;
                            string tokenExpireUtcTime = GenerateTokenExpireUtcTime(result); ;
                            string responseData = response.Content;

                            AuthenticationInfo info = new AuthenticationInfo();
                            info.LyncUserId = lyncUserId;
                            info.AccessToken = accessToken;
                            info.RefreshToken = refreshToken;
                            info.TokenExpireUtcTime = tokenExpireUtcTime;
                            info.AuthenticationRawData = responseData;

                            this.CacheService.SaveCache("AuthenticationInfo", info);

                            IsAuthenticated = true;
                            
                            // The handler runs inside the try, so an exception it throws reaches
                            // the caller wrapped, although the cache and flag are already updated.
                            if (AuthenticateCompleted != null)
                            {
                                AuthenticateCompleted(this, new EventArgs());
                            }
                        }
                        catch (Exception e)
                        {
                            throw new PlatformServiceErrorException("Error occurs when cosuming authentication information!", e);
                        }
                    }
                    else
                    {
                        // Any status other than 200, including other 2xx codes, is treated as
                        // failure and nothing is cached.
                        throw new PlatformServiceErrorException("Errors in REST response when authentication: " + response.ErrorMessage);
                    }

                }
            }
        }

        /// <summary>
        /// Request refresh token by the authentication information stored in the cache.
        /// </summary>
        public void RefreshToken()
        {
            
            // Throws the not-signed-in exception before any request when nothing is cached; unlike
            // Authenticate this method takes no lock.
            AuthenticationInfo oldInfo = GetAuthenticationInfo();

            RestRequest request = new RestRequest("oauth/token", Method.POST);
            request.AddHeader("Authorization", "Basic " + APPLICATION_KEY_SECRET);
            request.JsonSerializer.ContentType = CONTENT_TYPE;
            request.AddParameter("grant_type", "refresh_token");
            request.AddParameter("refresh_token", oldInfo.RefreshToken);

            IRestResponse response = _client.Execute(request);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                try
                {
                    dynamic result = JsonConvert.DeserializeObject(response.Content);
                    string accessToken = result.access_token;
                    string refreshToken = result.refresh_token;
                    string tokenExpireUtcTime = GenerateTokenExpireUtcTime(result); ;
                    string responseData = response.Content;

                    // The cached object is updated in place and saved again, so LyncUserId from
                    // the original authentication is kept.
                    oldInfo.AccessToken = accessToken;
                    oldInfo.RefreshToken = refreshToken;
                    oldInfo.TokenExpireUtcTime = tokenExpireUtcTime;
                    oldInfo.AuthenticationRawData = responseData;
                    this.CacheService.SaveCache("AuthenticationInfo", oldInfo);

                    IsAuthenticated = true;

                    if (RefreshTokenCompleted != null)
                    {
                        RefreshTokenCompleted(this, new EventArgs());
                    }
                }
                catch (Exception e)
                {
                    throw new PlatformServiceErrorException("Error occurs when cosuming token refreshing information!", e);
                }
            }
            else
            {
                // On failure the cached tokens stay as they were; callers such as
                // CheckAuthenticationStatus decide whether to clear them.
                throw new PlatformServiceErrorException("Errors in REST response when refreshing token: " + response.Content);
            }

        }

        /// <summary>
        /// refresh token by the JSON formatted server response data
        /// </summary>
        /// <param name="responseData"></param>
        public void RefreshToken(string responseData)
        {
            // Applies a token response obtained elsewhere without any HTTP call. Every error,
            // including an empty cache, is wrapped in PlatformServiceErrorException.
            try
            {
                AuthenticationInfo oldInfo = GetAuthenticationInfo();
                dynamic result = JsonConvert.DeserializeObject(responseData);
                string accessToken = result.access_token;
                string refreshToken = result.refresh_token;
                string tokenExpireUtcTime = GenerateTokenExpireUtcTime(result); ;
                string rawData = responseData;

                oldInfo.AccessToken = accessToken;
                oldInfo.RefreshToken = refreshToken;
                oldInfo.TokenExpireUtcTime = tokenExpireUtcTime;
                oldInfo.AuthenticationRawData = rawData;

                this.CacheService.SaveCache("AuthenticationInfo", oldInfo);

                IsAuthenticated = true;

                if (RefreshTokenCompleted != null)
                {
                    RefreshTokenCompleted(this, new EventArgs());
                }
            }
            catch (Exception e)
            {
                throw new PlatformServiceErrorException("Error occurs when cosuming token refreshing information!", e);
            }
        }


        /// <summary>
        /// Revoke the authentication information if there has one
        /// </summary>
        public void Revoke()
        {
            lock (locker)
            {
                // When not authenticated nothing is sent and the cache is left as it is.
                if (IsAuthenticated)
                {
                    AuthenticationInfo info = GetAuthenticationInfo();

                    RestRequest request = new RestRequest("oauth/revoke", Method.POST);
                    request.AddHeader("Authorization", "Basic " + APPLICATION_KEY_SECRET);
                    request.JsonSerializer.ContentType = CONTENT_TYPE;
                    request.AddParameter("token", info.AccessToken);
                    IRestResponse response = _client.Execute(request);
                    // The server's answer only decides whether an error is logged; the local state
                    // is cleared below either way.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        //do nothing
                    }
                    else
                    {
                        Log.Error("Errors in REST response when revoking: " + response.ErrorMessage, null);
                    }

                    RevokeAndClear();

                }
            }
        }

        /// <summary>
        /// Sends a GET to "v1.0/" + url with the access token first and then the caller's
        /// parameters as query string values, and returns the raw body on 200. For example url
        /// "users/me" with {"limit":"10"} requests
        /// v1.0/users/me?access_token=&lt;token&gt;&amp;limit=10.
        /// </summary>
        public string ApiCall(string url, Dictionary<string, string> queryParameters)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            if (IsAuthenticated)
            {
                RestRequest request = new RestRequest("v1.0/" + url, Method.GET);
                request.JsonSerializer.ContentType = CONTENT_TYPE;
                // The flag can be true while the cache is empty, in which case this call throws
                // the not-signed-in exception.
                request.AddQueryParameter("access_token", GetAuthenticationInfo().AccessToken);
                if (queryParameters != null)
                {
                    foreach (string key in queryParameters.Keys)
                    {
                        request.AddQueryParameter(key, queryParameters[key]);
                    }
                }
                IRestResponse response = _client.Execute(request);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return response.Content;
                }
                else
                {
                    // Only RestSharp's ErrorMessage goes into the exception, not the response
                    // body.
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("Error occurs in response content when caling API!");
                    builder.Append(response.ErrorMessage);
                    throw new PlatformServiceErrorException(builder.ToString());
                }
            }
            else
            {
                throw new PlatformServiceNotSignInException();
            }
           
        }


        public event EventHandler AuthenticateCompleted;

        public event EventHandler RevokeCompleted;

        public event EventHandler RefreshTokenCompleted;

        public string Name
        {
            get { return "PlatformService"; }
        }

        public IApplicationEnvironment ApplicationEnvironment { get; set; }

        /// <summary>
        /// ApplicationEnvironment, LyncProxy and CacheService must be assigned before this runs,
        /// since every step below uses them.
        /// </summary>
        public void Initialize()
        {
            PLATFORM_URL = this.ApplicationEnvironment.GetConfiguration("PLATFORM_URL");
            CONTENT_TYPE = "application/x-www-form-urlencoded;charset=UTF-8";
            PLATFORM_URL_AUTH = this.ApplicationEnvironment.GetConfiguration("PLATFORM_URL_AUTH");
            REDIRECT_URL = this.ApplicationEnvironment.GetConfiguration("REDIRECT_URL");
            CLIENT_ID = this.ApplicationEnvironment.GetConfiguration("CLIENT_ID");
            BRAND_ID = this.ApplicationEnvironment.GetConfiguration("BRAND_ID");
            // Joined with CLIENT_ID below; the Base64 result is the Basic credential for refresh
            // and revoke.
            string secret = "<CLIENT_SECRET>";

            string key = CLIENT_ID + ":" + secret;
            APPLICATION_KEY_SECRET = Convert.ToBase64String(Encoding.ASCII.GetBytes(key));

            _client = new RestClient(PLATFORM_URL);

            // Produces
            // "<PLATFORM_URL_AUTH>?client_id=<CLIENT_ID>&response_type=code&brand_id=<BRAND_ID>",
            // the address a user opens to obtain the code later passed to Authenticate.
            StringBuilder builder = new StringBuilder();
            builder.Append(PLATFORM_URL_AUTH);
            builder.Append("?client_id=");
            builder.Append(CLIENT_ID);
            builder.Append("&response_type=code&");
            builder.Append("brand_id=");
            builder.Append(BRAND_ID);
            AuthURL = builder.ToString();

            // On every later Lync sign-in, tokens cached for a different user are dropped first,
            // then the remaining token is checked for expiry and refreshed if needed.
            this.LyncProxy.UserSignIn += (o, e) =>
            {
                CheckAuthenticationInfoWithLync();
                CheckAuthenticationStatus();
            };

            //init login status
            if (this.LyncProxy.IsSignedIn)
            {
                // The user comparison needs a Lync identity, so at startup it runs only when Lync
                // is already signed in; the expiry check below runs regardless.
                CheckAuthenticationInfoWithLync();
            }
            //should check it here
            CheckAuthenticationStatus();
        }

        /// <summary>
        /// Create proper rest request for authentication
        /// </summary>
        /// <param name="authCode"></param>
        /// <returns></returns>
        private RestRequest CreateAuthenticationRequest(string authCode)
        {
            RestRequest request = new RestRequest("oauth/token", Method.POST);
            request.JsonSerializer.ContentType = CONTENT_TYPE;
            request.AddParameter("grant_type", "authorization_code");
            request.AddParameter("code", authCode);
            request.AddParameter("client_id", CLIENT_ID);
            request.AddParameter("redirect_uri", REDIRECT_URL);
            // A fresh GUID is generated for every authentication request.
            request.AddParameter("endpoint_id", Guid.NewGuid().ToString());

            return request;
        }

        /// <summary>
        /// Converts expires_in seconds into an absolute UTC time stored as a tick count string. For
        /// example "3600" gives the ticks of UtcNow plus one hour. A value that does not parse
        /// yields an empty string, which CheckTokenExpired treats as expired.
        /// </summary>
        private string GenerateTokenExpireUtcTime(dynamic result)
        {
            string time = string.Empty;
            double expire = -1;
            string expire_in = result.expires_in;
            if (double.TryParse(expire_in, out expire))
            {
                DateTime temp = DateTime.UtcNow.AddSeconds(expire);
                time = temp.Ticks.ToString();
            }

            return time;
        }

        /// <summary>
        /// Reports expiry 60 seconds early so a token is refreshed before it lapses. For example, a
        /// token ending at 12:00:00 UTC checked at 11:59:30 gives 11:59:00 &lt; 11:59:30, so it
        /// counts as expired.
        /// </summary>
        private bool CheckTokenExpired(AuthenticationInfo info)
        {
            if (!String.IsNullOrWhiteSpace(info.TokenExpireUtcTime))
            {
                // The stored ticks are rebuilt into a DateTime and compared directly with
                // DateTime.UtcNow.
                DateTime time = new DateTime(long.Parse(info.TokenExpireUtcTime));
                //60s threshold
                if (time.AddSeconds(-60) < DateTime.UtcNow)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Check the authentication user with current Lync user
        /// </summary>
        private void CheckAuthenticationInfoWithLync()
        {
            try
            {
                AuthenticationInfo info = GetAuthenticationInfo();
                // When cached tokens belong to another Lync user, they are revoked on the server
                // if marked authenticated, otherwise only cleared locally. If revoking fails, the
                // local state is still cleared.
                if (info.LyncUserId != this.ApplicationEnvironment.LyncUserId)
                {
                    try
                    {
                        if (IsAuthenticated)
                        {
                            Revoke();
                        }
                        else
                        {
                            RevokeAndClear();
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error("Error occurs in revoking when checking authentication status!", e);
                        //forcely reset the authentication status
                        RevokeAndClear();
                    }

                }
            }
            catch (PlatformServiceNotSignInException)
            {
                IsAuthenticated = false;
            }
        }

        /// <summary>
        /// Check authentication status when starting
        /// </summary>
        /// <returns></returns>
        private void CheckAuthenticationStatus()
        {

            try
            {
                AuthenticationInfo info = GetAuthenticationInfo();
                // An expired or near-expired token triggers a refresh, and a failed refresh clears
                // the cache and signs the user out. A token still valid marks the service
                // authenticated without contacting the server.
                if (CheckTokenExpired(info))
                {
                    try
                    {
                        RefreshToken();

                        IsAuthenticated = true;
                    }
                    catch (Exception e)
                    {
                        Log.Error("Error occurs in refreshing token when checking authentication status!", e);
                        RevokeAndClear();

                    }
                }
                else
                {
                    IsAuthenticated = true;
                }
            }
            catch (PlatformServiceNotSignInException)
            {
                IsAuthenticated = false;
            }
        }

        /// <summary>
        /// Clears local state only, without contacting the server, then raises RevokeCompleted.
        /// Exceptions from its handlers are logged and not rethrown, so clearing always completes.
        /// </summary>
        private void RevokeAndClear()
        {
            this.CacheService.ClearCache("AuthenticationInfo");
            IsAuthenticated = false;

            if (RevokeCompleted != null)
            {
                try
                {
                    RevokeCompleted(this, new EventArgs());
                }
                catch (Exception e)
                {
                    Log.Error("Error occurs when invoking RevokeCompleted event!", e);
                }
            }
        }


    }
}
