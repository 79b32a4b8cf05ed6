/*
 * Drives the sign-in page. A browser operator named "Login" loads the platform's auth URL, and
 * each loading-state change checks whether the main frame has reached the redirect URL; if so, the
 * code taken from that URL goes to the platform service. When authentication completes, the page
 * is reloaded with the auth URL.
 */
using System;
using System.Windows;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using TelraRio.LyncIntegration.Service;
using Chromium.WebBrowser;
using Chromium.Event;

namespace TelraRio.LyncIntegration
{
	public class LoginViewModel : BaseViewModel
	{
		private static readonly ILogger Logger = LogFactory.GetLogger();

		public LoginViewModel(ILyncIntegrationServiceManager serviceManager)
		{
			IPlatformService platformService = serviceManager.GetService<IPlatformService>("PlatformService");
			IChromiumFXController chromiumFxController = serviceManager.GetService<IChromiumFXController>("ChromiumFXController");
			ILyncProxy lyncProxy = serviceManager.GetService<ILyncProxy>("LyncProxy");

			IChromiumWebBrowserOperator browserOperator = chromiumFxController.GetOperator("Login");
			// The handler captures platformService and reads the main frame's current URL at the
			// moment of each loading-state change, so the redirect check can run more than once
			// during one navigation.
			browserOperator.ConfigWebBrowser(ins => ins.OnLoadingStateChange += (o, e) => Authenticate(e.Browser.MainFrame.Url, platformService));
			browserOperator.Refresh(platformService.AuthURL);

			// Reloading after AuthenticateCompleted sends the login browser back to the auth page,
			// so it is ready if MainWindowViewModel later switches back to this view on revoke.
			platformService.AuthenticateCompleted += (o, e) => browserOperator.Refresh(platformService.AuthURL);
		}

		private void Authenticate(string url, IPlatformService platformService)
		{
			// Any other URL, such as the auth page itself, is ignored; string.StartsWith here is a
			// case-sensitive, culture-sensitive prefix match.
			if (url.StartsWith(platformService.RedirectURL))
			{
				try
				{
					// The code is the value after the first "=" of the query, up to the next "&", so
					// "redirect?code=abc&state=x" gives "abc"; a URL without "?" or "="
					// throws and is only logged.
					string code = url.Split("?".ToCharArray())[1].Split("=".ToCharArray())[1].Split("&".ToCharArray())[0];
					platformService.Authenticate(code);
				}
				catch (Exception e)
				{
					Logger.Error("Error occurs when authentication.", e);
				}
			}
		}
	}
}
