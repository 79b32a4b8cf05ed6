/*
 * Wraps each embedded browser in an operator that other code uses to run setup actions against it,
 * read its address and navigate it. The abstract base holds the browser and implements the shared
 * parts. The two subclasses differ only in Refresh: the login one always loads the given address,
 * while the function one either loads a full address or steers the content app by script.
 */
using System;
using Chromium.WebBrowser;
using TelraRio.LyncIntegration.Service;

namespace TelraRio.LyncIntegration.Service
{
    public interface IChromiumWebBrowserOperator
    {
        /// <summary>
        /// Gets the current location of the web browser.
        /// </summary>
        string CurrentLocation { get; }

        /// <summary>
        /// Do something for the webbrowser, like add some custom functions.
        /// </summary>
        /// <param name="action">Action to configure the webbrowser</param>
        void ConfigWebBrowser(Action<ChromiumWebBrowser> action);

        /// <summary>
        /// Move the web browser to specified location, and reload.
        /// </summary>
        /// <param name="location">Location</param>
        void Refresh(string location);
    }

    public abstract class BaseChromiumWebBrowserOperator : IChromiumWebBrowserOperator
    {
        public abstract void Refresh(string location);

        public string CurrentLocation
        {
            get
            {
                // Read from the browser's main frame on each access rather than stored.
                return this.WebBrowser.Browser.MainFrame.Url;
            }
        }

        protected ChromiumWebBrowser WebBrowser { get; set; }

        public BaseChromiumWebBrowserOperator(ChromiumWebBrowser webBrowser)
        {
            this.WebBrowser = webBrowser;
        }

        public void ConfigWebBrowser(Action<ChromiumWebBrowser> action)
        {
            // A null action is ignored; otherwise it runs at once against the wrapped browser.
            if (action != null)
            {
                action.Invoke(this.WebBrowser);
            }
        }
    }

    public class LoginChromiumWebBrowserOperator : BaseChromiumWebBrowserOperator, IChromiumWebBrowserOperator
    {
        public LoginChromiumWebBrowserOperator(ChromiumWebBrowser webBrowser)
            : base(webBrowser)
        {
        }

        public override void Refresh(string location)
        {
            this.WebBrowser.LoadUrl(location);
        }
    }

    public class FunctionChromiumWebBrowserOperator : BaseChromiumWebBrowserOperator, IChromiumWebBrowserOperator
    {
        private string _contentURL;

        public FunctionChromiumWebBrowserOperator(ChromiumWebBrowser webBrowser, string contentURL)
            : base(webBrowser)
        {
            this._contentURL = contentURL;
        }

        public override void Refresh(string location)
        {
            // Any location beginning with "http", including https, is loaded as a full address;
            // anything else is treated as a route inside the content app.
            if (location.StartsWith("http"))
            {
                this.WebBrowser.LoadUrl(location);
            }
            else
            {
                // Backslashes are doubled before quotes are escaped, so the backslashes added for
                // quotes are not doubled again; o'k becomes o\'k inside the single-quoted script
                // strings.
                var escapedLocation = location.Replace("\\", "\\\\").Replace("'", "\\'");
                var javascript = "if(window.location.href.endsWith('" + escapedLocation + "')){var elem = angular.element(document.querySelector('[ng-controller]'));var injector = elem.injector();var route = injector.get('$route');route.reload();}else{window.location.href = '" + this._contentURL + "#/" + escapedLocation + "';}";
                this.WebBrowser.ExecuteJavascript(javascript);
            }
        }
    }
}
