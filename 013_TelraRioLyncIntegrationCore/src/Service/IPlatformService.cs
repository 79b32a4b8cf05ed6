/*
 * Declares an authorization-code sign-in flow: an auth URL and a redirect URL, authentication with
 * the returned code, token refresh, revocation and API calls that take query parameters.
 * Authentication state and details are readable, and completion of authenticate, revoke and token
 * refresh is reported through separate events.
 */
using System;
using System.Collections.Generic;

namespace TelraRio.LyncIntegration.Core.Service
{
    public interface IPlatformService
    {
        string AuthURL { get; }

        string RedirectURL { get; }

        bool IsAuthenticated { get; }

        AuthenticationInfo GetAuthenticationInfo();

        void Authenticate(string authCode);

        void RefreshToken(string responseData);

        void Revoke();

        string ApiCall(string url, Dictionary<string, string> queryParameters);

        event EventHandler AuthenticateCompleted;

        event EventHandler RevokeCompleted;

        event EventHandler RefreshTokenCompleted;
    }
}
