/*
 * Sign-in: keeps the stored token, logs in with e-mail and password (and the 2FA code when the
 * server asks for one), and drops the token on logout or when the server refuses it. Authorize
 * completes once a token is installed in Api, either the stored one or one from a login.
 */
using System;
using System.Threading.Tasks;
using NLog;

namespace Miner
{
    public class AuthorizingModel : BindableBase
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private SettingsStorage Settings = SettingsStorage.Instance;
        private TaskCompletionSource<object> authorizedSource = new TaskCompletionSource<object>();

        string email;
        string emailInput;
        string passwordInput;
        string secretInput;
        bool authorized;
        Exception authException;
        bool secretRequired;

        public AuthorizingModel()
        {
            var token = Settings.AuthToken;
            if (token != null)
            {
                Api.SetAuthToken(token);
                email = Settings.Email;
                authorized = true;
            }
        }

        public string Email
        {
            get { return email; }
            private set { SetProperty(ref email, value); }
        }

        public string EmailInput
        {
            get { return emailInput; }
            set { SetProperty(ref emailInput, value); }
        }

        public string PasswordInput
        {
            get { return passwordInput; }
            set { SetProperty(ref passwordInput, value); }
        }

        public string SecretInput
        {
            get { return secretInput; }
            set { SetProperty(ref secretInput, value); }
        }

        public bool Authorized
        {
            get { return authorized; }
            private set { SetProperty(ref authorized, value); }
        }

        public Exception AuthException
        {
            get { return authException; }
            private set { SetProperty(ref authException, value); }
        }

        public bool SecretRequired
        {
            get { return secretRequired; }
            private set { SetProperty(ref secretRequired, value); }
        }

        /// <summary>Completes when a token is installed; with redo the stored sign-in is dropped first.</summary>
        public async Task Authorize(bool redo)
        {
            if (redo)
                SignOut();
            var token = Settings.AuthToken;
            if (token != null)
            {
                Api.SetAuthToken(token);
                Authorized = true;
                return;
            }
            Authorized = false;
            if (authorizedSource.Task.IsCompleted)
                authorizedSource = new TaskCompletionSource<object>();
            await authorizedSource.Task;
        }

        public async Task VerifyEmailPassword()
        {
            AuthException = null;
            try
            {
                var secret = string.IsNullOrEmpty(SecretInput) ? null : SecretInput;
                var token = await Api.GetAuthToken(EmailInput, PasswordInput, secret);
                Settings.AuthToken = token;
                Settings.Email = EmailInput;
                Api.SetAuthToken(token);
                Email = EmailInput;
                PasswordInput = null;
                SecretInput = null;
                SecretRequired = false;
                Authorized = true;
                authorizedSource.TrySetResult(null);
            }
            catch (ApiAuthSecretRequiredException e)
            {
                SecretRequired = true;
                AuthException = e;
            }
            catch (Exception e)
            {
                logger.Debug(e);
                AuthException = e;
            }
        }

        /// <summary>The stored token was refused: back to the login form with the message.</summary>
        public Task ReauthOnError(ApiAuthException e, string message)
        {
            logger.Debug(e);
            SignOut();
            AuthException = new ApiAuthException(message, e);
            return Task.FromResult(0);
        }

        private void SignOut()
        {
            Settings.AuthToken = null;
            Settings.Email = null;
            Api.SetAuthToken(null);
            Email = null;
            Authorized = false;
        }
    }
}
