// Resources: strongly typed access to Properties/Resources.resx (the designer file was missing from the first commit).
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Updater.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Updater.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap normal_close => (Bitmap)ResourceManager.GetObject("normal_close", Culture);

        internal static Bitmap normal_max => (Bitmap)ResourceManager.GetObject("normal_max", Culture);

        internal static Bitmap normal_min => (Bitmap)ResourceManager.GetObject("normal_min", Culture);
    }
}
