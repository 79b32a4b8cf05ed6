/*
 * Wraps start-up of the Chromium browser control behind a factory that chooses a user-agent string
 * from a device mode and lets callers supply or replace the settings and command-line callbacks. A
 * constructor stores the chosen user agent and callbacks, then InitializeChrome subscribes two
 * private forwarding handlers to the control's static events, initializes the engine and creates
 * one browser instance. The user agent is kept in a static field that the default settings
 * callback reads only when the event fires.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using System;
using System.Windows.Forms;

namespace ChromeService
{

    /// <summary>
    /// Each member has an explicit int value; an int cast to this type outside 0 to 3 is handled by
    /// the default branch of InitUserAgent.
    /// </summary>
    public enum ChromrMode : int
    {
        Window = 0,

        iPad = 1,

        iPhone = 2,

        Andiord = 3
    }

    public class ChromeFactory
    {

        /// <summary>
        /// Static, so all factories share one value and the most recently constructed factory's
        /// mode is what the default settings callback applies.
        /// </summary>
        private static string _customUserAgent;
        private ChromiumWebBrowser _chromeBrowser;

        private Action<OnBeforeCfxInitializeEventArgs> _onBeforeCfxInitializeEventArgs;
        private Action<CfxOnBeforeCommandLineProcessingEventArgs> _cfxOnBeforeCommandLineProcessingEventArgs;

        /// <summary>
        /// Default settings: CachePath and Locale are assigned twice, and the later assignments
        /// win, so the cache ends up under Cache\CefCache in the startup folder.
        /// </summary>
        private Action<OnBeforeCfxInitializeEventArgs> default_OnBeforeCfxInitializeEventArgs = new Action<OnBeforeCfxInitializeEventArgs>((OnBeforeCfxInitializeEventArgs e) =>
        {
            e.Settings.CachePath = "Session";
            e.Settings.Locale = "zh-CN";
            e.Settings.PersistSessionCookies = true;
            e.Settings.PersistUserPreferences = true;
            e.Settings.IgnoreCertificateErrors = false;

            e.Settings.Locale = "zh-CN";
            e.Settings.UserDataPath = Application.StartupPath + "\\Cache\\CefData";
            e.Settings.CachePath = Application.StartupPath + "\\Cache\\CefCache";
            e.Settings.LogSeverity = CfxLogSeverity.Disable;
            e.Settings.UserAgent = _customUserAgent;
        });

        /// <summary>
        /// Empty default, so command-line processing is left unchanged unless a caller supplies its
        /// own callback.
        /// </summary>
        private Action<CfxOnBeforeCommandLineProcessingEventArgs> default_CfxOnBeforeCommandLineProcessingEventArgs = new Action<CfxOnBeforeCommandLineProcessingEventArgs>((CfxOnBeforeCommandLineProcessingEventArgs e) =>
        {

        });


        public ChromeFactory(ChromrMode chromrUA)
        {
            this.InitUserAgent(chromrUA);
            this._onBeforeCfxInitializeEventArgs = this.default_OnBeforeCfxInitializeEventArgs;
            this._cfxOnBeforeCommandLineProcessingEventArgs = this.default_CfxOnBeforeCommandLineProcessingEventArgs;
        }

        public ChromeFactory(ChromrMode chromrUA, Action<OnBeforeCfxInitializeEventArgs> onBeforeCfxInitializeEventArgs)
        {
            // Runs before the null check, so the shared user agent is changed even when this
            // constructor then throws.
            this.InitUserAgent(chromrUA);
            if (onBeforeCfxInitializeEventArgs == null) throw new Exception("onBeforeCfxInitializeEventArgs is null");
            this._onBeforeCfxInitializeEventArgs = onBeforeCfxInitializeEventArgs;
            this._cfxOnBeforeCommandLineProcessingEventArgs = this.default_CfxOnBeforeCommandLineProcessingEventArgs;

        }

        public ChromeFactory(ChromrMode chromrUA, Action<OnBeforeCfxInitializeEventArgs> onBeforeCfxInitializeEventArgs, Action<CfxOnBeforeCommandLineProcessingEventArgs> cfxOnBeforeCommandLineProcessingEventArgs)
        {
            this.InitUserAgent(chromrUA);
            if (onBeforeCfxInitializeEventArgs == null) throw new Exception("onBeforeCfxInitializeEventArgs is null");
            this._onBeforeCfxInitializeEventArgs = onBeforeCfxInitializeEventArgs;

            if (cfxOnBeforeCommandLineProcessingEventArgs == null) throw new Exception("cfxOnBeforeCommandLineProcessingEventArgs is null");
            this._cfxOnBeforeCommandLineProcessingEventArgs = cfxOnBeforeCommandLineProcessingEventArgs;

        }

        public void InitializeChrome()
        {
            // The handlers are attached to the static events before Initialize so they are in
            // place when it runs. A second call attaches them again.
            ChromiumWebBrowser.OnBeforeCfxInitialize += ChromiumWebBrowser_OnBeforeCfxInitialize;
            ChromiumWebBrowser.OnBeforeCommandLineProcessing += ChromiumWebBrowser_OnBeforeCommandLineProcessing;
            ChromiumWebBrowser.Initialize();
            // The browser is created only after the engine is initialized. Until then GetChromium
            // returns null.
            _chromeBrowser = new ChromiumWebBrowser();
        }

        private void InitUserAgent(ChromrMode chromrMode)
        {
            switch (chromrMode)
            {
                case ChromrMode.Window:
                    _customUserAgent = ChromrUa.Window;
                    break;
                case ChromrMode.iPad:
                    _customUserAgent = ChromrUa.iPad;
                    break;
                case ChromrMode.iPhone:
                    _customUserAgent = ChromrUa.iPhone;
                    break;
                case ChromrMode.Andiord:
                    _customUserAgent = ChromrUa.Andiord;
                    break;
                // Any value not listed falls back to the Window user agent.
                default:
                    _customUserAgent = ChromrUa.Window;
                    break;
            }
        }

        /// <summary>
        /// Forwards to whichever callback the constructor stored, either the caller's or the
        /// default.
        /// </summary>
        private void ChromiumWebBrowser_OnBeforeCommandLineProcessing(CfxOnBeforeCommandLineProcessingEventArgs e)
        {
            this._cfxOnBeforeCommandLineProcessingEventArgs(e);
        }

        private void ChromiumWebBrowser_OnBeforeCfxInitialize(OnBeforeCfxInitializeEventArgs e)
        {
            this._onBeforeCfxInitializeEventArgs(e);
        }

        public ChromiumWebBrowser GetChromium { get => _chromeBrowser; }
    }
}
