namespace weldaTix
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Thin wrappers over the kernel32 profile functions. Paths are handed to Windows exactly as
    /// given.
    /// </summary>
    internal static class IniReader
    {
        public static string INIRead(string INIPath, string SectionName, string KeyName, string DefaultValue)
        {
            string ret = null;
            int size = 0;
            // The buffer is a fixed 1024 characters, so a longer value comes back cut off rather
            // than raising an error.
            string buf = new string('a', 1024);

            // The return value is the number of characters copied, not counting the terminating
            // null.
            size = NativeMethods.GetPrivateProfileString(SectionName, KeyName, DefaultValue, buf, buf.Length, INIPath);
            // An empty result yields DefaultValue. That covers both a stored empty value and a
            // missing key with an empty default.
            if (size > 0)
            {
                ret = buf.Substring(0, size);
            }
            else
            {
                ret = DefaultValue;
            }
            return ret;
        }
        public static void INIWrite(string INIPath, string SectionName, string KeyName, string TheValue)
        {
            NativeMethods.WritePrivateProfileString(SectionName, KeyName, TheValue, INIPath);
        }
        public static string[] INIGetKeys(string INIPath, string SectionName)
        {
            // A null key asks for every key name in the section, each ended by a null. Trimming
            // and splitting on '\0' turns that into a list. A missing section gives an empty
            // array.
            var All = (INIRead(INIPath, SectionName, null, "")).Trim('\0').Split('\0');
            var Filtered = new List<string>();

            foreach (var S in All)
                if (!string.IsNullOrEmpty(S)) Filtered.Add(S);

            return Filtered.ToArray();
        }
        /// <summary>
        /// Returns null, not an empty array, when the file has no sections, so callers must check
        /// for null.
        /// </summary>
        public static string[] INIGetSections(string INIPath)
        {
            string[] arrSections = null;
            int numCount = 0;
            string strBuff = new String('a', 1024); ;

            numCount = NativeMethods.GetPrivateProfileSectionNames(strBuff, strBuff.Length, INIPath);
            if (numCount > 0)
            {
                arrSections = strBuff.Substring(0, numCount).Trim('\0').Split('\0');
            }
            return arrSections;
        }
        public static void INIDeleteKey(string INIPath, string SectionName, string KeyName)
        {
            // A null value removes the key.
            NativeMethods.WritePrivateProfileString(SectionName, KeyName, null, INIPath);
        }
        public static void INIDeleteSection(string INIPath, string SectionName)
        {
            // A null key removes the whole section.
            NativeMethods.WritePrivateProfileString(SectionName, null, null, INIPath);
        }
        public static void INIDelete(string INIPath)
        {
            NativeMethods.WritePrivateProfileString(null, null, null, INIPath);
        }
        /// <summary>
        /// The W entry points with ExactSpelling bind the Unicode versions directly.
        /// </summary>
        static class NativeMethods
        {
            [DllImport("kernel32", EntryPoint = "WritePrivateProfileStringW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern int WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpString, string lpFileName);
            [DllImport("kernel32", EntryPoint = "GetPrivateProfileStringW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern int GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault, string lpReturnedString, int nSize, string lpFileName);
            [DllImport("kernel32", EntryPoint = "GetPrivateProfileSectionNamesW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern int GetPrivateProfileSectionNames(string lpReturnedString, int nSize, string lpFileName);
        }
    }
}
