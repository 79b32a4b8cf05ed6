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
