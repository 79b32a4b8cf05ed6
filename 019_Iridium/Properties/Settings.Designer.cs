// User settings of WebRaptor: download folder, hosts wall switch, window position, favourites.
namespace Iridium.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>Folder downloads are written to; empty means the user's Downloads folder, created when missing.</summary>
        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string DownloadPath
        {
            get
            {
                var path = (string)this["DownloadPath"];
                if (string.IsNullOrEmpty(path))
                {
                    path = global::System.IO.Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.UserProfile), "Downloads");
                    global::System.IO.Directory.CreateDirectory(path);
                }
                return path;
            }
            set { this["DownloadPath"] = value; }
        }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool BlockHosts
        {
            get { return (bool)this["BlockHosts"]; }
            set { this["BlockHosts"] = value; }
        }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("0, 0, 0, 0")]
        public global::System.Drawing.Rectangle WindowPosition
        {
            get { return (global::System.Drawing.Rectangle)this["WindowPosition"]; }
            set { this["WindowPosition"] = value; }
        }

        /// <summary>Favourites, one "Folder\...\Title&lt;TAB&gt;url " entry per line (see FrmFavs).</summary>
        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection Favs
        {
            get
            {
                var favs = (global::System.Collections.Specialized.StringCollection)this["Favs"];
                // Mono never writes back a default value changed in place (Add/Clear): assigning it marks it as set.
                if (PropertyValues["Favs"].UsingDefaultValue)
                    this["Favs"] = favs;
                return favs;
            }
            set { this["Favs"] = value; }
        }
    }
}
