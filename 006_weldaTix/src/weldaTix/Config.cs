namespace weldaTix
{
    #region Namespace

    using System;
    using System.Drawing;

    #endregion
    /// <summary>
    /// Typed wrappers over Settings keys. Each getter passes Settings the value to use for its key.
    /// Each setter writes straight through, with no range checks except on the two dock styles.
    /// </summary>
    internal static class Config
    {
        /// <summary>
        /// The default is the current local time minus 23 hours, in ticks. With nothing stored, a
        /// read at 12:00 gives 13:00 on the previous day.
        /// </summary>
        public static long LastUpdate
        {
            // DateTime.Now is already local, so ToLocalTime leaves it unchanged.
            get { return Settings.LongValue("LastUpdate", DateTime.Now.ToLocalTime().Subtract(new TimeSpan(23, 0, 0)).Ticks); }
            set { Settings.WriteValue("LastUpdate", value); }
        }
        public static int DownloadDockStyle
        {
            get { return Settings.IntValue("DownloadDockStyle", 4); }
            set
            {
                // 0 and 11 are dropped without a write, so the previously stored value stays.
                // Every other value is saved, including negatives.
                if (value == 0) return;
                if (value == 11) return;
                Settings.WriteValue("DownloadDockStyle", value);
            }
        }
        public static int SaveType
        {
            get { return Settings.IntValue("SaveType", 1); }
            set { Settings.WriteValue("SaveType", value); }
        }
        public static int CacheSize
        {
            get { return Settings.IntValue("CacheSize", 350); }
            set { Settings.WriteValue("CacheSize", value); }
        }
        public static int Location
        {
            get { return Settings.IntValue("Location", 8); }
            set { Settings.WriteValue("Location", value); }
        }
        public static int BookmarkDockStyle
        {
            get { return Settings.IntValue("BookmarkDockStyle", 9); }
            set
            {
                // Same rule as DownloadDockStyle: 0 and 11 return before the write, so the stored
                // value is kept.
                if (value == 0) return;
                if (value == 11) return;
                Settings.WriteValue("BookmarkDockStyle", value == 0 || value == 11 ? 9 : value);
            }
        }
        public static int NavLimit
        {
            get { return Settings.IntValue("NavLimit", 10); }
            set { Settings.WriteValue("NavLimit", value); }
        }
        public static int FontSize
        {
            get { return Settings.IntValue("FontSize", 8); }
            set { Settings.WriteValue("FontSize", value); }
        }
        /// <summary>
        /// Each edge is its own key with its own default, so a partial store mixes values. If only
        /// Width=800 is saved, this reads back as (50, 50, 800, 300).
        /// </summary>
        public static Rectangle WinSize
        {
            get
            {
                var w = Settings.IntValue("Width", 480);
                var h = Settings.IntValue("Height", 300);
                var x = Settings.IntValue("X", 50);
                var y = Settings.IntValue("Y", 50);
                // Rectangle takes x, y, width, height in that order, not the order the keys are
                // read above.
                return new Rectangle(x, y, w, h);
            }
            // These are four separate writes with nothing grouping them.
            set
            {
                Settings.WriteValue("Width", value.Width);
                Settings.WriteValue("Height", value.Height);
                Settings.WriteValue("X", value.X);
                Settings.WriteValue("Y", value.Y);
            }
        }
        /// <summary>
        /// Same layout as WinSize under D-prefixed keys. The default is 300 by 220 at (50, 50).
        /// </summary>
        public static Rectangle DownloadWinSize
        {
            get
            {
                var w = Settings.IntValue("DWidth", 300);
                var h = Settings.IntValue("DHeight", 220);
                var x = Settings.IntValue("DX", 50);
                var y = Settings.IntValue("DY", 50);
                return new Rectangle(x, y, w, h);
            }
            set
            {
                Settings.WriteValue("DWidth", value.Width);
                Settings.WriteValue("DHeight", value.Height);
                Settings.WriteValue("DX", value.X);
                Settings.WriteValue("DY", value.Y);
            }
        }
        public static bool OverrideFont
        {
            get { return Settings.BoolValue("OverrideFont", false); }
            set { Settings.WriteValue("OverrideFont", value); }
        }
        public static bool PopupBlocker
        {
            get { return Settings.BoolValue("PopupBlocker", true); }
            set { Settings.WriteValue("PopupBlocker", value); }
        }
        public static bool RemoveCookies
        {
            get { return Settings.BoolValue("RemoveCookies", false); }
            set { Settings.WriteValue("RemoveCookies", value); }
        }
        public static bool ClearOnExit
        {
            get { return Settings.BoolValue("ClearOnExit", true); }
            set { Settings.WriteValue("ClearOnExit", value); }
        }
        public static bool TabSwitch
        {
            get { return Settings.BoolValue("TabSwitch", false); }
            set { Settings.WriteValue("TabSwitch", value); }
        }
        public static bool Downloads
        {
            get { return Settings.BoolValue("Downloads", true); }
            set { Settings.WriteValue("Downloads", value); }
        }
        public static bool Bookmarks
        {
            get { return Settings.BoolValue("Bookmarks", false); }
            set { Settings.WriteValue("Bookmarks", value); }
        }
        public static bool Maximize
        {
            get { return Settings.BoolValue("Maximize", false); }
            set { Settings.WriteValue("Maximize", value); }
        }
        public static bool AutoOpenTorrents
        {
            get { return Settings.BoolValue("AutoOpenTorrents", true); }
            set { Settings.WriteValue("AutoOpenTorrents", value); }
        }
        public static bool SyncScheme
        {
            get { return Settings.BoolValue("SyncScheme", true); }
            set { Settings.WriteValue("SyncScheme", value); }
        }
        public static bool KeepNavHistory
        {
            get { return Settings.BoolValue("KeepNavHistory", true); }
            set { Settings.WriteValue("KeepNavHistory", value); }
        }
        public static bool Plugins
        {
            get { return Settings.BoolValue("Plugins", true); }
            set { Settings.WriteValue("Plugins", value); }
        }
        public static bool Javascript
        {
            get { return Settings.BoolValue("Javascript", true); }
            set { Settings.WriteValue("Javascript", value); }
        }
        public static bool Webgl
        {
            get { return Settings.BoolValue("Webgl", true); }
            set { Settings.WriteValue("Webgl", value); }
        }
        public static bool LocalStorage
        {
            get { return Settings.BoolValue("LocalStorage", true); }
            set { Settings.WriteValue("LocalStorage", value); }
        }
        public static bool Databases
        {
            get { return Settings.BoolValue("Databases", true); }
            set { Settings.WriteValue("Databases", value); }
        }
        public static bool ApplicationCache
        {
            get { return Settings.BoolValue("ApplicationCache", true); }
            set { Settings.WriteValue("ApplicationCache", value); }
        }
        public static bool JsWinControl
        {
            get { return Settings.BoolValue("JsWinControl", true); }
            set { Settings.WriteValue("JsWinControl", value); }
        }
        public static string Theme
        {
            // Replace works on substrings, so "welviNor" anywhere in the stored name becomes
            // "Dark", not only an exact match. The setter stores values unchanged.
            get { return Settings.StringValue("Theme", "Dark").Replace("welviNor", "Dark"); }
            set { Settings.WriteValue("Theme", value); }
        }
        public static string Skin
        {
            // Same mapping as Theme, but stored under its own key, so theme and skin can differ.
            get { return Settings.StringValue("Skin", "Dark").Replace("welviNor", "Dark"); }
            set { Settings.WriteValue("Skin", value); }
        }
        public static string LastKnownVersion
        {
            get { return Settings.StringValue("LastKnownVersion", "1.0.0.0"); }
            set { Settings.WriteValue("LastKnownVersion", value); }
        }
        public static string DownloadPath
        {
            // The default is the Public Documents folder shared by all users, not the current
            // user's Documents.
            get { return Settings.StringValue("DownloadPath", Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)); }
            set { Settings.WriteValue("DownloadPath", value); }
        }
    }
}
