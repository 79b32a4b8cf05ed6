using ClientSideBusinessModels.ServerModels.Models;

namespace ClientSideBusinessCommon
{
    /// <summary>
    /// App-wide state shared by the server calls and the local stores.
    /// </summary>
    public static class AppData
    {
        public static object SqliteLock = new object();
        public static User LoginUser;
        public static string ProxyCode;
        /// <summary>host[:port] of the vendor server, without scheme.</summary>
        public static string WebSite;
        /// <summary>Full URL of the shop-list endpoint.</summary>
        public static string ServerMall;
        /// <summary>The local SQLite database file.</summary>
        public static string DbPath = "ClientSideBusiness.db";
    }
}

namespace ClientSideBusinessCommon
{
    /// <summary>
    /// App-wide helpers for the gathering forms.
    /// </summary>
    public static class GlobalData
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>A random int from min up to max, max excluded.</summary>
        public static int RandomInt(int min, int max)
        {
            lock (random)
                return random.Next(min, max);
        }
    }
}

namespace ClientSideBusinessCommon.Extensions
{
    /// <summary>
    /// String extensions the gathering forms import.
    /// </summary>
    public static class StringExtensions
    {
    }
}

namespace ClientSideBusinessCore.Services.AttributeServices
{
    /// <summary>
    /// Marks a form as a page, by its full name without the leading "ClientSideBusiness.".
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class PagesAttribute : System.Attribute
    {
        public PagesAttribute(string page)
        {
            Page = page;
        }

        public string Page { get; }
    }
}
