using Chromium;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using System;
using System.IO;
using System.Windows.Forms;

namespace Iridium
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            CfxRuntime.LibCefDirPath = Path.Combine("cef", "Release");
            ChromiumWebBrowser.OnBeforeCfxInitialize += (OnBeforeCfxInitializeEventArgs e) =>
            {
                e.Settings.LocalesDirPath = Path.GetFullPath(Path.Combine("cef", "Resources", "locales"));
                e.Settings.ResourcesDirPath = Path.GetFullPath(Path.Combine("cef", "Resources"));
                // The folder 007_ClearCache deletes once WebRaptor has ended.
                e.Settings.CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".webraptorCache");
            };
            ChromiumWebBrowser.Initialize();

            Application.Run(new BrowserForm());

            CfxRuntime.Shutdown();
        }
    }
}
