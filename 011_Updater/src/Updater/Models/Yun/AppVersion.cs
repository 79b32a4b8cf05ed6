// AppVersion: the version record the main program hands over (base64 JSON, first argument); missing from the first commit.
namespace Updater.Models.Yun
{
    public class AppVersion
    {
        /// <summary>版本号</summary>
        public string Version { get; set; }
        /// <summary>版本说明</summary>
        public string VersionRemark { get; set; }
        /// <summary>更新包地址</summary>
        public string VersionUrl { get; set; }
    }
}
