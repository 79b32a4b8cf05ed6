using System;
using System.Collections.Generic;
using System.Windows.Forms;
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

            // The switches Options writes ("requires browser restart") are read once, here.
            ChromiumWebBrowser.OnBeforeCfxInitialize += OnBeforeCfxInitialize;
            ChromiumWebBrowser.OnBeforeCommandLineProcessing += OnBeforeCommandLineProcessing;
            ChromiumWebBrowser.OnRegisterCustomSchemes += e => e.Registrar.AddCustomScheme("iptb", false, false, false);
            ChromiumWebBrowser.Initialize();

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
            if (!Config.Plugins) e.CommandLine.AppendSwitch("disable-plugins");
            if (!Config.Javascript) e.CommandLine.AppendSwitch("disable-javascript");
            if (!Config.Webgl) e.CommandLine.AppendSwitch("disable-webgl");
            if (!Config.LocalStorage) e.CommandLine.AppendSwitch("disable-local-storage");
            if (!Config.Databases) e.CommandLine.AppendSwitch("disable-databases");
            if (!Config.ApplicationCache) e.CommandLine.AppendSwitch("disable-application-cache");
            if (!Config.JsWinControl) e.CommandLine.AppendSwitch("disable-javascript-open-windows");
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
