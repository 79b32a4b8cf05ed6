using System;
using System.IO;
using System.Linq;
using weldaTix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace weldaTix.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// The folder of Core\Config.ini (the installer's on Windows). Under the xunit host the
        /// base directory has no trailing separator, so it is a sibling of the output folder.
        /// </summary>
        internal static void CreateCoreFolder()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Macros.FilePaths.ConfigPath.Replace('\\', '/')));
        }

        public RuleTests() { CreateCoreFolder(); }

        [Fact]
        public void SettingsRoundTripThroughIniSectionsAndKeys()
        {
            Settings.WipeSection("Bookmarks");
            Config.Location = 3;
            Config.ClearOnExit = false;
            Config.LastUpdate = 636000000000000000;
            Config.Theme = "Blue";
            Config.DownloadDockStyle = 11;                    // dropped: 11 is Hidden
            Settings.WriteValue("Bookmarks", "Home", new Uri("https://www.welvinor.com/"));
            Settings.WriteValue("Bookmarks", "Other", "http://127.0.0.1/x");

            Assert.Equal(3, Config.Location);
            Assert.False(Config.ClearOnExit);
            Assert.Equal(636000000000000000, Config.LastUpdate);
            Assert.Equal("Blue", Config.Theme);
            Assert.NotEqual(11, Config.DownloadDockStyle);
            Assert.Equal(new[] { "Home", "Other" }, Settings.LoadKeys("Bookmarks"));
            Assert.Equal("https://www.welvinor.com/", Settings.StringValue("Bookmarks", "Home", ""));
            Assert.Equal("", Settings.StringValue("Bookmarks", "Location", ""));   // keys don't leak across sections

            Settings.WipeSection("Bookmarks");
            Assert.Empty(Settings.LoadKeys("Bookmarks"));
            Assert.Equal(3, Config.Location);
            Settings.WriteValue("Location", "not a number");
            Assert.Equal(8, Config.Location);                  // unreadable value gives the default
            Settings.WriteValue("Location", null);
        }

        [Fact]
        public void WildcardWhiteListMatchesWholeUrlIgnoringCase()
        {
            var list = new[] { "", "*://LOCALHOST*", "https://*.example/?", "  " };
            Assert.True(ListExtender.WildcardMatch(list, "http://localhost:8080/page"));
            Assert.True(ListExtender.WildcardMatch(list, "https://www.site.example/a"));
            Assert.False(ListExtender.WildcardMatch(list, "https://www.site.example/ab"));
            Assert.False(ListExtender.WildcardMatch(list, "http://remote/?q=localhost"));
            // the shipped white list keeps local addresses off the proxy
            var shipped = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Core", "Resources", "ib_pbl.dat"));
            Assert.True(ListExtender.WildcardMatch(shipped, "http://127.0.0.1:5000/"));
            Assert.False(ListExtender.WildcardMatch(shipped, "https://www.welvinor.com"));
        }

        [Fact]
        public void VpnLocationPicksAServerOfThatCountry()
        {
            for (int i = 0; i <= 10; i++)
                Assert.Equal(i, VPNLocation.LocationIdToIndex(VPNLocation.LocationIdToLongString(i)));
            Assert.Equal("United Kingdom", VPNLocation.LocationIdToLongString(8));
            Assert.NotNull(VPNLocation.LocationIdToFlag(8));
            Assert.NotNull(Properties.Resources.ResourceManager.GetObject(VPNLocation.LocationIdToShortString(6).ToUpper()));

            Assert.True(Program.Servers.TryParse("{\"de\":{\"servers\":[{\"host\":\"de1.test\",\"port\":443}],\"premium_servers\":[{\"host\":\"p.test\",\"port\":1}]},\"uk\":{\"servers\":[{\"host\":\"uk1.test\",\"port\":443},{\"host\":\"uk1.test\",\"port\":443}]}}"));
            Config.Location = 8;
            Program.InitVPN();
            Assert.Equal("uk1.test:443", Program.VpnHost);
            Config.Location = 2;
            Program.InitVPN();
            Assert.Equal("de1.test:443", Program.VpnHost);
            Config.Location = 10;
            Program.InitVPN();
            Assert.Equal("", Program.VpnHost);
        }

        [Fact]
        public void ImporterReadsFirefoxBookmarksOnly()
        {
            string dir = Path.Combine(Path.GetTempPath(), "weldaTix-ff");
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "places.sqlite");
            File.Delete(file);
            using (var db = new System.Data.SQLite.SQLiteConnection("Data Source=" + file))
            {
                db.Open();
                new System.Data.SQLite.SQLiteCommand("CREATE TABLE moz_places(id INTEGER PRIMARY KEY, url TEXT); CREATE TABLE moz_bookmarks(id INTEGER PRIMARY KEY, type INT, fk INT, title TEXT);" +
                    "INSERT INTO moz_places VALUES(1, 'http://127.0.0.1/ff'), (2, 'place:sort=8');" +
                    "INSERT INTO moz_bookmarks VALUES(1, 1, 1, 'Fox'), (2, 2, NULL, 'Folder'), (3, 1, 2, 'Query'), (4, 1, 1, NULL);", db).ExecuteNonQuery();
            }
            var marks = Importer.ReadBookmarks(file);
            Directory.Delete(dir, true);
            Assert.Equal(new[] { "Fox", "http://127.0.0.1/ff" }, marks.Select(m => m.Key).ToArray());
        }

        [Fact]
        public void ClearingTheCacheKeepsCookiesUnlessAskedToRemoveThem()
        {
            string cache = Macros.FilePaths.CachePath.Replace('\\', '/');
            string cookies = Path.Combine(cache, "Default", "Cookies"), cached = Path.Combine(cache, "Default", "Cache", "data_1");
            Directory.CreateDirectory(Path.GetDirectoryName(cached));
            File.WriteAllText(cookies, "c");
            File.WriteAllText(cached, "d");
            SafeIO.DeleteCacheSafely(false);
            Assert.True(File.Exists(cookies));
            Assert.False(File.Exists(cached));
            SafeIO.DeleteCacheSafely(true);
            Assert.False(Directory.Exists(Path.Combine(cache, "Default")));
        }
    }
}
