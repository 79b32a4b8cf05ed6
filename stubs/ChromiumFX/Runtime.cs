// Stand-in for the ChromiumFX runtime (namespace Chromium): CfxRuntime, settings, command line, enums, request context,
// scheme factories and visitors. No native CEF is loaded; values are stored and the events are raised from the calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Chromium.Event;

namespace Chromium
{
    public enum CfxLogSeverity { Default = 0, Verbose = 1, Info = 2, Warning = 3, Error = 4, Disable = 99 }
    public enum CfxState { Default = 0, Enabled = 1, Disabled = 2 }
    public enum CfxTransitionType { Link = 0, Explicit = 1 }
    [Flags] public enum CfxEventFlags { None = 0, ShiftDown = 2, ControlDown = 4, AltDown = 8 }
    public enum CfxWindowOpenDisposition { Unknown = 0, CurrentTab = 1, NewForegroundTab = 3, NewBackgroundTab = 4, NewWindow = 6 }
    public enum CfxErrorCode { None = 0, Aborted = -3 }
    public enum CfxContextMenuMediaType { None = 0, Image = 1 }
    public enum CfxKeyEventType { RawKeyDown = 0, KeyUp = 2 }
    public enum CfxPlatformOS { Windows, Linux, MacOS }
    public enum CfxPlatformArch { x86, x64, Arm, Arm64 }
    [Flags]
    public enum WindowStyle : uint
    {
        WS_MAXIMIZEBOX = 0x00010000, WS_MINIMIZEBOX = 0x00020000, WS_THICKFRAME = 0x00040000, WS_SYSMENU = 0x00080000,
        WS_CAPTION = 0x00C00000, WS_OVERLAPPEDWINDOW = 0x00CF0000, WS_CLIPCHILDREN = 0x02000000, WS_CLIPSIBLINGS = 0x04000000,
        WS_VISIBLE = 0x10000000
    }

    public static class CfxRuntime
    {
        static readonly List<Tuple<string, string, CfxSchemeHandlerFactory>> factories = new List<Tuple<string, string, CfxSchemeHandlerFactory>>();
        internal static readonly HashSet<string> CustomSchemes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal static CfxSettings Settings;
        internal static CfxCommandLine CommandLine;

        public static string LibCefDirPath { get; set; }
        public static CfxPlatformOS PlatformOS =>
            Environment.OSVersion.Platform == PlatformID.Win32NT ? CfxPlatformOS.Windows :
            Environment.OSVersion.Platform == PlatformID.MacOSX ? CfxPlatformOS.MacOS : CfxPlatformOS.Linux;
        public static CfxPlatformArch PlatformArch
        {
            get
            {
                switch (RuntimeInformation.ProcessArchitecture)
                {
                    case Architecture.Arm: return CfxPlatformArch.Arm;
                    case Architecture.Arm64: return CfxPlatformArch.Arm64;
                    case Architecture.X86: return CfxPlatformArch.x86;
                    default: return CfxPlatformArch.x64;
                }
            }
        }

        /// <summary>Stops the loopback listener and the IO thread; pending requests are dropped.</summary>
        public static void Shutdown() { Loopback.Stop(); IoThread.Stop(); }
        /// <summary>No sub-process work exists without CEF: returns at once.</summary>
        public static int ExecuteProcess() => 0;
        public static string GetCefVersion() => "0.0.0.0";
        public static string GetChromeVersion() => "0.0.0.0";
        /// <summary>There are no plugins, so the visitor is never called.</summary>
        public static void VisitWebPluginInfo(CfxWebPluginInfoVisitor visitor) { }

        public static bool RegisterSchemeHandlerFactory(string schemeName, string domainName, CfxSchemeHandlerFactory factory)
        {
            lock (factories) factories.Add(Tuple.Create(schemeName.ToLowerInvariant(), domainName, factory));
            return true;
        }

        internal static bool IsSchemeKnown(string scheme)
        {
            lock (factories) if (factories.Exists(f => f.Item1 == scheme)) return true;
            lock (CustomSchemes) return CustomSchemes.Contains(scheme);
        }

        /// <summary>Raises Create on the last factory registered for the request's scheme (and host, when its domain is set).</summary>
        internal static CfxResourceHandler CreateFromFactory(CfxRequest request)
        {
            Uri uri;
            if (!Uri.TryCreate(request.Url, UriKind.Absolute, out uri)) return null;
            CfxSchemeHandlerFactory factory = null;
            lock (factories)
                foreach (var f in factories)
                    if (f.Item1 == uri.Scheme && (f.Item2 == null || string.Equals(f.Item2, uri.Host, StringComparison.OrdinalIgnoreCase)))
                        factory = f.Item3;
            if (factory == null) return null;
            var e = new CfxSchemeHandlerFactoryCreateEventArgs(request);
            factory.RaiseCreate(e);
            return e.ReturnValue;
        }
    }

    public class CfxSettings
    {
        public string LocalesDirPath { get; set; }
        public string ResourcesDirPath { get; set; }
        public string CachePath { get; set; }
        public string BrowserSubprocessPath { get; set; }
        public string Locale { get; set; }
        public string UserDataPath { get; set; }
        public string UserAgent { get; set; }
        public bool PersistSessionCookies { get; set; }
        public bool PersistUserPreferences { get; set; }
        public bool IgnoreCertificateErrors { get; set; }
        public CfxLogSeverity LogSeverity { get; set; }
    }

    public class CfxCommandLine
    {
        internal CfxCommandLine()
        {
            CommandLineString = Assembly.GetEntryAssembly()?.Location ?? Environment.GetCommandLineArgs()[0];
        }
        public string CommandLineString { get; private set; }
        public void AppendSwitch(string name) { CommandLineString += " --" + name.TrimStart('-'); }
        public void AppendSwitchWithValue(string name, string value) { CommandLineString += " --" + name.TrimStart('-') + "=" + value; }
    }

    public class CfxSchemeRegistrar
    {
        internal CfxSchemeRegistrar() { }
        /// <summary>Records the scheme, so navigations to it go to the request pipeline.</summary>
        public bool AddCustomScheme(string schemeName, bool isStandard, bool isLocal, bool isDisplayIsolated)
        {
            lock (CfxRuntime.CustomSchemes) CfxRuntime.CustomSchemes.Add(schemeName);
            return true;
        }
    }

    public class CfxSchemeHandlerFactory
    {
        public event CfxSchemeHandlerFactoryCreateEventHandler Create;
        internal void RaiseCreate(CfxSchemeHandlerFactoryCreateEventArgs e) => Create?.Invoke(this, e);
    }

    public class CfxRequestContext
    {
        static readonly CfxRequestContext global = new CfxRequestContext();
        readonly Dictionary<string, CfxValue> preferences = new Dictionary<string, CfxValue>();
        public static CfxRequestContext GetGlobalContext() => global;
        /// <summary>Stores the value; it has no effect without a network stack.</summary>
        public bool SetPreference(string name, CfxValue value, ref string error)
        {
            lock (preferences) preferences[name] = value;
            return true;
        }
    }

    public class CfxDictionaryValue
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public static CfxDictionaryValue Create() => new CfxDictionaryValue();
        public bool SetString(string key, string value) { values[key] = value; return true; }
    }

    public class CfxValue
    {
        CfxDictionaryValue dictionary;
        public static CfxValue Create() => new CfxValue();
        public bool SetDictionary(CfxDictionaryValue value) { dictionary = value; return true; }
    }

    public class CfxWebPluginInfo
    {
        internal CfxWebPluginInfo() { }
        public string Name { get; internal set; }
        public string Path { get; internal set; }
        public string Version { get; internal set; }
        public string Description { get; internal set; }
    }

    public class CfxWebPluginInfoVisitor
    {
        public event CfxWebPluginInfoVisitorVisitEventHandler Visit;
    }

    public class CfxStringVisitor
    {
        public event CfxStringVisitorVisitEventHandler Visit;
        internal void RaiseVisit(CfxStringVisitorVisitEventArgs e) => Visit?.Invoke(this, e);
    }
}

namespace Chromium.CefGen
{
    /// <summary>Placeholder: the parts only name this namespace in a using directive.</summary>
    public static class StandIn { }
}
