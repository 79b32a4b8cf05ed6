using System;
using System.Drawing;
using weldaTix.Properties;

namespace weldaTix
{
    /// <summary>
    /// Maps the mock-location index stored in Config.Location (0 Random .. 10 Disabled) to its
    /// menu name, country code (also the flag resource name, upper case) and flag image.
    /// </summary>
    internal static class VPNLocation
    {
        private static readonly string[] Names = { "Random", "Canada", "Germany", "Denmark", "France", "Netherlands", "Singapour", "Sweden", "United Kingdom", "United States", "Disabled" };
        private static readonly string[] Codes = { "rnd", "ca", "de", "dk", "fr", "nl", "sg", "se", "uk", "us", "off" };

        public static int LocationIdToIndex(string name)
        {
            return Array.IndexOf(Names, name);
        }

        public static string LocationIdToLongString(int index)
        {
            return Names[index];
        }

        public static string LocationIdToShortString(int index)
        {
            return Codes[index];
        }

        public static Image LocationIdToFlag(int index)
        {
            return (Image)Resources.ResourceManager.GetObject(Codes[index].ToUpper(), Resources.Culture);
        }
    }
}
