using System;
using Chromium;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using ChromeService;

namespace ChromeServiceExample
{
    // Usage: ChromeServiceExample.exe [Window|iPad|iPhone|Andiord]
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var mode = args.Length > 0 ? (ChromrMode)Enum.Parse(typeof(ChromrMode), args[0], true) : ChromrMode.Window;
            CfxSettings settings = null;
            // Attached before the factory's handler: it keeps the settings object the factory then fills in.
            ChromiumWebBrowser.OnBeforeCfxInitialize += e => settings = e.Settings;

            var factory = new ChromeFactory(mode);
            factory.InitializeChrome();

            Console.WriteLine("Mode:                   " + mode);
            Console.WriteLine("CachePath:              " + settings.CachePath);
            Console.WriteLine("UserDataPath:           " + settings.UserDataPath);
            Console.WriteLine("Locale:                 " + settings.Locale);
            Console.WriteLine("PersistSessionCookies:  " + settings.PersistSessionCookies);
            Console.WriteLine("PersistUserPreferences: " + settings.PersistUserPreferences);
            Console.WriteLine("IgnoreCertificateErrors:" + settings.IgnoreCertificateErrors);
            Console.WriteLine("LogSeverity:            " + settings.LogSeverity);
            Console.WriteLine("UserAgent:              " + settings.UserAgent);
            Console.WriteLine("Browser created:        " + (factory.GetChromium != null));
            CfxRuntime.Shutdown();
        }
    }
}
