/*
 * Creates two embedded Chromium browsers, one for sign-in and one for the main function content,
 * and hands them to other services under the keys "Login" and "Function". Initialize builds both,
 * so it must run before any service calls GetOperator. The function browser gets script-callable
 * functions that read configuration, authentication and account data. It follows the platform's
 * sign-in state, loading the content address on authentication and a blank page on revoke. Popups
 * from either browser are cancelled, and http or https targets are opened in the system browser
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Chromium;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;

namespace TelraRio.LyncIntegration.Service
{
    /// <summary>
    /// The browser and operator dictionaries are static, so every instance sees the same browsers;
    /// a second Initialize throws because Dictionary.Add rejects the existing "Login" and
    /// "Function" keys.
    /// </summary>
    public class ChromiumFXController : IChromiumFXController, ILyncIntegrationService
    {
        private static readonly ILogger Log = LogFactory.GetLogger();

        /// <summary>
        /// Collection of webbrowser instances.
        /// </summary>
        private static Dictionary<string, ChromiumWebBrowser> WebBrowsers = new Dictionary<string, ChromiumWebBrowser>();

        /// <summary>
        /// Collection of webbrowser operators.
        /// </summary>
        private static Dictionary<string, BaseChromiumWebBrowserOperator> WebBrowserOperators = new Dictionary<string, BaseChromiumWebBrowserOperator>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ChromiumFXController"/> class.
        /// </summary>
        public ChromiumFXController()
        {
        }

        /// <summary>
        /// Gets the current location.
        /// </summary>
        public string CurrentLocation { get; private set; }

        /// <summary>
        /// Gets or sets the platform service.
        /// </summary>
        public IPlatformService PlatformService { get; set; }

        /// <summary>
        /// Gets or sets the application environment.
        /// </summary>
        public IApplicationEnvironment ApplicationEnvironment { get; set; }

        /// <summary>
        /// Gets or sets the account service.
        /// </summary>
        public IAccountService AccountService { get; set; }

        /// <summary>
        /// Gets the name of the service.
        /// </summary>
        public string Name => "ChromiumFXController";

        /// <summary>
        /// Initializes this service.
        /// </summary>
        public void Initialize()
        {
            // The function browser reads configuration and subscribes to platform events at once,
            // so PlatformService, ApplicationEnvironment and AccountService must be set before
            // this call.
            this.CreateLoginWebBrowser();
            this.CreateFunctionWebBrowser();
        }

        /// <summary>
        /// Create web browser for the authentication page.
        /// </summary>
        private void CreateLoginWebBrowser()
        {
            ChromiumWebBrowser loginWebBrowser = this.CreateWebBrowser();
            WebBrowsers.Add("Login", loginWebBrowser);
            var loginOperator = new LoginChromiumWebBrowserOperator(loginWebBrowser);
            WebBrowserOperators.Add("Login", loginOperator);

            loginWebBrowser.LifeSpanHandler.OnBeforePopup += (o, e) =>
                {
                    // Returning true from OnBeforePopup cancels the new window in CEF, so no
                    // Chromium popup ever opens; about:blank targets are simply dropped.
                    e.SetReturnValue(true);
                    if (e.TargetUrl != "about:blank")
                    {
                        OpenInExternalBrowser(e.TargetUrl);
                    }
                };
        }

        /// <summary>
        /// Open a web address in the system's default browser.
        /// </summary>
        /// <param name="targetUrl">Web address (http or https)</param>
        private static void OpenInExternalBrowser(string targetUrl)
        {
            Uri uri;
            if (Uri.TryCreate(targetUrl, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(uri.AbsoluteUri);
            }
            else
            {
                Log.Debug("Popup target is not an http or https address and is not opened.");
            }
        }

        /// <summary>
        /// Create web browser for the functions page.
        /// </summary>
        private void CreateFunctionWebBrowser()
        {
            ChromiumWebBrowser functionWebBrowser = this.CreateWebBrowser();
            WebBrowsers.Add("Function", functionWebBrowser);
            // The operator keeps the content address so that relative locations passed to Refresh
            // become hash routes under it.
            var functionOperator = new FunctionChromiumWebBrowserOperator(functionWebBrowser, this.ApplicationEnvironment.GetConfiguration("contenturl"));
            WebBrowserOperators.Add("Function", functionOperator);
            // Each AddFunction exposes a named function on the page's global object, and the value
            // passed to SetReturnValue is what the script receives; in the try-guarded handlers a
            // failure is logged and no return value is set.
            functionWebBrowser.GlobalObject.AddFunction("GetServerURL").Execute += (o, e) =>
                {
                    try
                    {
                        string serverURL = this.ApplicationEnvironment.GetConfiguration("SERVER_URL");
                        e.SetReturnValue(serverURL);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error occurs when getting server URL!", ex);
                    }
                };

            functionWebBrowser.GlobalObject.AddFunction("GetAuthenticationData").Execute += (o, e) =>
                {
                    try
                    {
                        AuthenticationInfo authInfo = this.PlatformService.GetAuthenticationInfo();
                        // A null raw token is returned as an empty string, so the page gets a
                        // string either way.
                        e.SetReturnValue(authInfo.AuthenticationRawData ?? string.Empty);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error occurs when getting authorization data!", ex);
                    }
                };

            functionWebBrowser.GlobalObject.AddFunction("GetUserName").Execute += (o, e) =>
                {
                    try
                    {
                        AccountInfo accountInfo = this.AccountService.GetAccountInfo();
                        // The value returned to the page under this name is the account's main
                        // company number.
                        e.SetReturnValue(accountInfo.MainCompanyNumber);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error occurs when getting username!", ex);
                    }
                };

            functionWebBrowser.GlobalObject.AddFunction("GetExtension").Execute += (o, e) =>
                {
                    try
                    {
                        AccountInfo accountInfo = this.AccountService.GetAccountInfo();
                        e.SetReturnValue(accountInfo.Extension);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error occurs when getting extension!", ex);
                    }
                };

            functionWebBrowser.GlobalObject.AddFunction("GetCompanyBrand").Execute += (o, e) =>
                {
                    // Returns a fixed brand string without consulting any service.
                    e.SetReturnValue("SYRAFEN");
                };

            functionWebBrowser.GlobalObject.AddFunction("OnBrowserLogout").Execute += (o, e) =>
                {
                    // It means user logout the Mobile Lync application.
                    if (this.PlatformService.IsAuthenticated)
                    {
                        Log.Debug("Application internal error.");
                        // Revoke is only called while authenticated; a logout signal arriving in
                        // an unauthenticated state does nothing.
                        this.PlatformService.Revoke();
                    }
                };

            functionWebBrowser.GlobalObject.AddFunction("RefreshToken").Execute += (o, e) =>
                {
                    try
                    {
                        // The first script argument is passed as the new token; a call with no
                        // arguments fails on the index, and like any refresh failure it is logged
                        // and the session is revoked.
                        this.PlatformService.RefreshToken(e.Arguments[0].ToString());
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error occurs when refreshing token required by web conten", ex);
                        this.PlatformService.Revoke();
                    }
                };

            // Read once here and captured by the popup and authentication handlers, so
            // configuration changes after Initialize are not seen by them.
            var url = this.ApplicationEnvironment.GetConfiguration("contenturl");
            functionWebBrowser.LifeSpanHandler.OnBeforePopup += (o, e) =>
                {
                    e.SetReturnValue(true);
                    // Popups whose address starts with the content URL are cancelled without being
                    // opened anywhere; only outside addresses reach the system browser.
                    if (e.TargetUrl != "about:blank" && !e.TargetUrl.StartsWith(url))
                    {
                        OpenInExternalBrowser(e.TargetUrl);
                    }
                };

            if (this.PlatformService.IsAuthenticated)
            {
                // Covers authentication that finished before the subscription below; later
                // sign-ins load the content through the AuthenticateCompleted handler.
                functionWebBrowser.LoadUrl(url);
            }

            this.PlatformService.AuthenticateCompleted += (o, e) =>
                {
                    functionWebBrowser.LoadUrl(url);
                };

            this.PlatformService.RevokeCompleted += (o, e) =>
                {
                    // Unloads the content page on revoke until the next authentication loads it
                    // again.
                    functionWebBrowser.LoadUrl("about:blank");
                };
        }

        private ChromiumWebBrowser CreateWebBrowser()
        {
            return new ChromiumWebBrowser()
            {
                Dock = DockStyle.Fill,
                Location = new System.Drawing.Point(0, 0),
                RemoteCallbackInvokeMode = JSInvokeMode.Inherit,
            };
        }

        /// <summary>
        /// Returns null for an unknown name, including "function" in lower case, since the lookup
        /// is case-sensitive; callers chaining ConfigWebBrowser on the result then throw.
        /// </summary>
        public IChromiumWebBrowserOperator GetOperator(string name)
        {
            if (WebBrowserOperators.ContainsKey(name))
            {
                return WebBrowserOperators[name];
            }

            return null;
        }

        /// <summary>
        /// Get specified web browser instance.
        /// </summary>
        /// <param name="name">Name</param>
        /// <returns>Web browser</returns>
        public static ChromiumWebBrowser GetWebBrowser(string name)
        {
            // Static counterpart of GetOperator for the raw browser; null until Initialize has
            // created the named browser.
            if (WebBrowsers.ContainsKey(name))
            {
                return WebBrowsers[name];
            }

            return null;
        }
    }
}
