// Settings: the watchdog's saved user settings (the designer file was missing from the first commit).
using System.Configuration;

namespace EvdeVan.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>是否开启监控</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool Open
        {
            get { return (bool)this["Open"]; }
            set { this["Open"] = value; }
        }
    }
}
