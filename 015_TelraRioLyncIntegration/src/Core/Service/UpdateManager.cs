/*
 * Looks for a newer release on a background task and offers it to the user. Initialize runs one
 * check at once if already authenticated, and another after every AuthenticateCompleted. Each
 * check loads an HTML index, reads every "li a" link's "version" and "href" attributes, and picks
 * the highest version above the configured "version". It then shows a modal dialog on the UI
 * dispatcher, unless the current account has skipped that number or a higher one. Failures are
 * logged and never reach the caller.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelraRio.LyncIntegration.Core;
using System.Windows;

namespace TelraRio.LyncIntegration.Core.Service
{
    public class UpdateManager : ILyncIntegrationService
    {
        private static readonly ILogger Log = LogFactory.GetLogger();

        public IPlatformService PlatformService { get; set; }
        public IAccountService AccountService { get; set; }
        public IApplicationEnvironment ApplicationEnvironment { get; set; }
        public ICacheService CacheService { get; set; }
        public string Name
        {
            get
            {
                return "UpdateManager";
            }
        }

        public void Initialize()
        {
            // Each later AuthenticateCompleted starts its own check, so a dialog can appear more
            // than once per run.
            if (PlatformService.IsAuthenticated)
                CheckUpdate();
            PlatformService.AuthenticateCompleted += (o, e) =>
            {
                CheckUpdate();
            };

        }

        private void CheckUpdate()
        {
            // The task is started and not awaited; all exceptions are caught inside, so nothing is
            // left unobserved.
            Task task = new Task(() =>
            {
                try
                {
                    var versionList = GetListOfVersion();
                    var currentversion = ApplicationEnvironment.GetConfiguration("version");
                    // Versions compare part by part as integers, split at the dots and commas, so
                    // "1.10.0" is below "2.0.0".

                    var newversion = versionList.Where(v => CompareVersions(v.VersionText, currentversion) > 0)
                        .Aggregate((LyncUpdate)null, (best, v) => best == null || CompareVersions(v.VersionText, best.VersionText) > 0 ? v : best);
                    // The Aggregate seed is null, so an empty list, or no entry above the current
                    // version, leaves newversion null and nothing is shown.
                    if (newversion != null)
                    {
                        var skipVersion = GetSkipVersion();
                        // Version is the version text with dots and commas stripped, so "2.1.0"
                        // becomes 210. The skip value is -1 when nothing was skipped, which lets
                        // any candidate through.
                        if (newversion.Version > skipVersion)
                            PopupMessageForDownload(newversion);
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Error occurs when checking update.", e);
                }
            });
            task.Start();
        }

        /// <summary>
        /// Parts missing on one side count as 0, so "1.2" equals "1.2.0". A non-numeric part makes
        /// int.Parse throw, which ends up in the check's catch.
        /// </summary>
        private static int CompareVersions(string a, string b)
        {
            var x = a.Split(new[] { '.', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            var y = b.Split(new[] { '.', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int p = i < x.Length ? x[i] : 0;
                int q = i < y.Length ? y[i] : 0;
                if (p != q)
                    return p.CompareTo(q);
            }
            return 0;
        }

        /// <summary>
        /// Returns -1 when no UpdateInfo is cached, when the account has no entry, or when reading
        /// or parsing fails.
        /// </summary>
        private int GetSkipVersion()
        {
            try
            {
                var updateInfo = CacheService.RetrieveCache<UpdateInfo>("UpdateInfo");
                if (updateInfo == null)
                    return -1;
                var acct = AccountService.GetAccountInfo();
                string accountId = acct.AccountId;
                // Only the first entry for the account is used.
                var skip = updateInfo.SkipVersions.Find(item => item.AccountId == accountId);
                if (skip != null)
                    return int.Parse(skip.LastSkipVersion);
                return -1;
            }
            catch (Exception e)
            {
                Log.Error("Error occurs when getting skip version.", e);
                return -1;
            }
            
        }

        private List<LyncUpdate> GetListOfVersion()
        {
            // The configured index URL wins; the built-in address is used only when the setting is
            // null.
            var url = ApplicationEnvironment.GetConfiguration("UPDATE_INDEX_URL") ?? "https://updates.vendor.example/lync_releases/upgrade_index.html";
            var w = new HtmlWeb();
            var doc = w.Load(url);
            var ret = new List<LyncUpdate>();
            var items = doc.DocumentNode.SelectNodes("//li//a");
            foreach (var node in items)
            {
                // A link without a version or href attribute throws here and aborts the whole
                // check.
                var item = new LyncUpdate()
                {
                    Version = int.Parse(node.Attributes["version"].Value.Replace(".", "").Replace(",","")),
                    VersionText = node.Attributes["version"].Value,
                    Link = node.Attributes["href"].Value
                };
                ret.Add(item);
            }
            return ret;
        }
        public class LyncUpdate
        {
            public int Version { get; set; }
            public string VersionText { get; set; }
            public string Link { get; set; }
        }

        private void PopupMessageForDownload(LyncUpdate newVersion)
        {
            // Invoke blocks this background task until the modal dialog closes, because ShowDialog
            // runs on the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    UpdateNotification notification = new UpdateNotification(newVersion, CacheService, AccountService);
                    notification.TopMost = true;
                    notification.ShowDialog();
                }
                catch (Exception e)
                {
                    Log.Error("Error occurs when showing update notification.", e);
                }
            }));
        }
    }

    /// <summary>
    /// Cached under the key "UpdateInfo". It holds one skip record per account, and LastSkipVersion
    /// is stored in the same stripped-digit form that Version uses.
    /// </summary>
    public class UpdateInfo
    {
        public List<SkipVersion> SkipVersions { get; set; }
        public UpdateInfo() { SkipVersions = new List<SkipVersion>(); }
    }

    public class SkipVersion
    {
        public string AccountId { get; set; }
        public string LastSkipVersion { get; set; }
    }
}
