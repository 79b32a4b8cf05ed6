using System.Windows.Forms;

namespace Updater
{
    public class AppData
    {
        public static string ProxyIp = null;
        /// <summary>
        /// Process-wide static values; ProxyIp starts null until something assigns it.
        /// </summary>
        public static string Host = "www.updates.example";
    }
}
