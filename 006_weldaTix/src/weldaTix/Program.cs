using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;

namespace weldaTix
{
    internal static class Program
    {
        /// <summary>BrowseC proxy server list by country; fetched on first need.</summary>
        internal static readonly BrowsecServers Servers = new BrowsecServers();

        internal static MainForm MainForm { get; set; }
        internal static VpnMode VPNMode { get; private set; }
        internal static string VpnHost { get; private set; }
        /// <summary>Proxy credentials for VpnMode.TV; none ship with the program.</summary>
        internal static string TouchUsername { get; private set; } = "";
        internal static string TouchPassword { get; private set; } = "";
        /// <summary>Wildcard patterns of sites that bypass the proxy (Core\Resources\ib_pbl.dat).</summary>
        internal static List<string> WhiteList { get; private set; } = new List<string>();

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            WhiteList = SafeIO.ReadAllLinesAsArraySafely(Macros.FilePaths.ProxyWhiteList);

            ChromiumWebBrowser.OnBeforeCfxInitialize += OnBeforeCfxInitialize;
            ChromiumWebBrowser.OnBeforeCommandLineProcessing += OnBeforeCommandLineProcessing;
            ChromiumWebBrowser.OnRegisterCustomSchemes += e => e.Registrar.AddCustomScheme("iptb", false, false, false);
            ChromiumWebBrowser.Initialize();

            // The options Options writes ("requires browser restart") are read once, here, as the
            // settings of every browser created from now on.
            CfxBrowserSettings settings = ChromiumWebBrowser.DefaultBrowserSettings;
            settings.Javascript = Config.Javascript.ToCfxState();
            settings.Plugins = Config.Plugins.ToCfxState();
            settings.Webgl = Config.Webgl.ToCfxState();
            settings.LocalStorage = Config.LocalStorage.ToCfxState();
            settings.Databases = Config.Databases.ToCfxState();
            settings.ApplicationCache = Config.ApplicationCache.ToCfxState();
            settings.JavascriptOpenWindows = Config.JsWinControl.ToCfxState();
            if (Config.OverrideFont) settings.DefaultFontSize = Config.FontSize;

            MainForm = new MainForm();
            Application.Run(MainForm);

            if (Config.ClearOnExit) SafeIO.DeleteCacheSafely(Config.RemoveCookies);
        }

        static void OnBeforeCfxInitialize(OnBeforeCfxInitializeEventArgs e)
        {
            e.Settings.CachePath = Macros.FilePaths.CachePath;
            e.Settings.PersistSessionCookies = true;
            e.Settings.PersistUserPreferences = true;
        }

        static void OnBeforeCommandLineProcessing(Chromium.Event.CfxOnBeforeCommandLineProcessingEventArgs e)
        {
            e.CommandLine.AppendSwitchWithValue("disk-cache-size", ((long)Config.CacheSize * 1024 * 1024).ToString());
        }

        /// <summary>
        /// Picks the proxy for Config.Location: none for 10 (Disabled), a random server for 0,
        /// else a server of that country from the BrowseC list.
        /// </summary>
        internal static void InitVPN()
        {
            VPNMode = VpnMode.BSEC;
            int location = Config.Location;
            if (location == 10)
            {
                VpnHost = "";
                return;
            }
            Servers.GetServers(false);
            VpnHost = (location == 0 ? Servers.Random() : Servers.Next(VPNLocation.LocationIdToShortString(location))) ?? "";
        }
    }
}
