namespace weldaTix
{
    /// <summary>
    /// INI store over IniReader on Core\Config.ini. Two-argument calls use the default section;
    /// other sections ([Bookmarks], [host]) are named by the caller.
    /// </summary>
    internal static class Settings
    {
        private const string DefaultSection = "Settings";

        public static string StringValue(string key, string def)
        {
            return StringValue(DefaultSection, key, def);
        }

        public static string StringValue(string section, string key, string def)
        {
            return IniReader.INIRead(Macros.FilePaths.ConfigPath, section, key, def);
        }

        public static int IntValue(string key, int def)
        {
            return StringValue(key, def.ToString()).ToInt(def);
        }

        public static long LongValue(string key, long def)
        {
            long value;
            return long.TryParse(StringValue(key, def.ToString()), out value) ? value : def;
        }

        public static bool BoolValue(string key, bool def)
        {
            bool value;
            return bool.TryParse(StringValue(key, def.ToString()), out value) ? value : def;
        }

        public static void WriteValue(string key, object value)
        {
            WriteValue(DefaultSection, key, value);
        }

        /// <summary>A null value removes the key.</summary>
        public static void WriteValue(string section, string key, object value)
        {
            IniReader.INIWrite(Macros.FilePaths.ConfigPath, section, key, value == null ? null : value.ToString());
        }

        public static string[] LoadKeys(string section)
        {
            return IniReader.INIGetKeys(Macros.FilePaths.ConfigPath, section);
        }

        public static void WipeSection(string section)
        {
            IniReader.INIDeleteSection(Macros.FilePaths.ConfigPath, section);
        }
    }
}
