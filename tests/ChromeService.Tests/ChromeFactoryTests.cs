using System;
using System.Reflection;
using System.Windows.Forms;
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using ChromeService;
using Xunit;

// ChromeFactory keeps the user agent in a static field and ChromiumFX initialises once per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChromeService.Tests
{
    public class ChromeFactoryTests
    {
        // The settings event a browser raises at initialisation, delivered to the handler InitializeChrome attaches.
        static CfxSettings RaiseSettingsEvent(ChromeFactory factory)
        {
            var e = (OnBeforeCfxInitializeEventArgs)Activator.CreateInstance(typeof(OnBeforeCfxInitializeEventArgs),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { new CfxSettings() }, null);
            typeof(ChromeFactory).GetMethod("ChromiumWebBrowser_OnBeforeCfxInitialize", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(factory, new object[] { e });
            return e.Settings;
        }

        [Fact]
        public void InitializeChrome_AppliesDefaultSettingsAndCreatesBrowser()
        {
            CfxSettings applied = null;
            OnBeforeCfxInitializeEventHandler capture = e => applied = e.Settings;
            ChromiumWebBrowser.OnBeforeCfxInitialize += capture;
            try
            {
                var factory = new ChromeFactory(ChromrMode.iPhone);
                Assert.Null(factory.GetChromium);

                factory.InitializeChrome();

                Assert.NotNull(applied);
                Assert.Equal(Application.StartupPath + "\\Cache\\CefCache", applied.CachePath);
                Assert.Equal(Application.StartupPath + "\\Cache\\CefData", applied.UserDataPath);
                Assert.Equal("zh-CN", applied.Locale);
                Assert.True(applied.PersistSessionCookies);
                Assert.True(applied.PersistUserPreferences);
                Assert.False(applied.IgnoreCertificateErrors);
                Assert.Equal(CfxLogSeverity.Disable, applied.LogSeverity);
                Assert.Equal(ChromrUa.iPhone, applied.UserAgent);
                Assert.NotNull(factory.GetChromium);
            }
            finally
            {
                ChromiumWebBrowser.OnBeforeCfxInitialize -= capture;
            }
        }

        [Theory]
        [InlineData(ChromrMode.Window, ChromrUa.Window)]
        [InlineData(ChromrMode.iPad, ChromrUa.iPad)]
        [InlineData(ChromrMode.iPhone, ChromrUa.iPhone)]
        [InlineData(ChromrMode.Andiord, ChromrUa.Andiord)]
        [InlineData((ChromrMode)7, ChromrUa.Window)]
        public void UserAgent_FollowsMode(ChromrMode mode, string expected)
        {
            Assert.Equal(expected, RaiseSettingsEvent(new ChromeFactory(mode)).UserAgent);
        }

        [Fact]
        public void UserAgent_IsSharedAndTheLastConstructedFactoryWins()
        {
            var first = new ChromeFactory(ChromrMode.iPad);
            new ChromeFactory(ChromrMode.Andiord);

            Assert.Equal(ChromrUa.Andiord, RaiseSettingsEvent(first).UserAgent);
        }

        [Fact]
        public void CustomInitAction_ReplacesDefaultSettings()
        {
            CfxSettings seen = null;
            var factory = new ChromeFactory(ChromrMode.Window, e => { seen = e.Settings; e.Settings.Locale = "en-US"; });

            var settings = RaiseSettingsEvent(factory);

            Assert.Same(settings, seen);
            Assert.Equal("en-US", settings.Locale);
            Assert.Null(settings.UserAgent);
            Assert.Null(settings.CachePath);
        }

        [Fact]
        public void NullActions_AreRefused()
        {
            Action<CfxOnBeforeCommandLineProcessingEventArgs> noCommandLine = e => { };
            Assert.Throws<Exception>(() => new ChromeFactory(ChromrMode.Window, null));
            Assert.Throws<Exception>(() => new ChromeFactory(ChromrMode.Window, null, noCommandLine));
            Assert.Throws<Exception>(() => new ChromeFactory(ChromrMode.Window, e => { }, null));
        }
    }
}
