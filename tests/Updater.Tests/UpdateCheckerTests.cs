using System.IO;
using Xunit;

namespace Updater.Tests
{
    /// <summary>020_part's UpdateChecker, run through examples/UpdateChecker against a loopback repository.</summary>
    public class UpdateCheckerTests
    {
        // File and message names come from StringLookup (hidden strings: a key made from the id, nothing decoded).
        static readonly string ManifestName = StringLookup.Get(-1288972556);

        static string Manifest(string version, string recommend = "x^", string full = "x^") =>
            "{\"version\":\"" + version + "\",\"recommendUpgrade\":\"" + recommend.Replace("\\", "\\\\") + "\",\"fullUpgrade\":\"" +
            full.Replace("\\", "\\\\") + "\",\"fullInstallerUrl\":\"http://127.0.0.1/setup-" + version + ".exe\",\"whatsnew\":[\"" + version + " notes\"]}";

        static string Check(string installed, string latest)
        {
            using (var box = new Sandbox())
            using (var server = new Loopback())
            {
                if (installed != null) File.WriteAllText(box[ManifestName], installed);
                if (latest != null) server.Put("/repo/" + ManifestName, latest);
                var example = box.Start("UpdateCheckerExample.exe", server.Url + "repo/", "App");
                var output = example.StandardOutput.ReadToEndAsync();
                Assert.True(example.WaitForExit(40000) && example.ExitCode == 0, "the example hung or failed");
                return output.Result;
            }
        }

        [Theory]
        [InlineData("1.1.0", @"^1\.0\.", @"^1\.", "NoUpgrade")]
        [InlineData("1.0.5", @"^1\.0\.", @"^0\.", "NextUpgrade")]
        [InlineData("1.0.5", @"^1\.0\.", @"^1\.", "NextUpgradeFITS")]
        [InlineData("1.0.5", @"^2\.", @"^1\.", "KseRepoUnreachable")]
        [InlineData("0.9.0", @"^1\.", @"^1\.", "OutFow")]
        [InlineData(null, @"^1\.", @"^1\.", "KseRepoUnreachable")]
        public void CheckForUpdate_ResultTable(string installedVersion, string recommend, string full, string expected)
        {
            string output = Check(installedVersion == null ? null : Manifest(installedVersion), Manifest("1.1.0", recommend, full));

            Assert.Contains("result: " + expected, output);
            Assert.Equal(expected == "NoUpgrade", output.Contains("status ConsoleLog: " + StringLookup.Get(-1288974018)));
        }

        [Fact]
        public void CheckForUpdate_DownloadFailureOrMalformedManifest_ReportsErrorAndNothing()
        {
            string output = Check(Manifest("1.0.0"), null);

            Assert.Contains("status ErrorLog: " + StringLookup.Get(-1288974035), output);
            Assert.Contains("result: Nothing", output);
            Assert.Contains("result: Nothing", Check(Manifest("1.0.0"), "not json"));
        }

        [Fact]
        public void CheckForUpdate_ThenVersionsInstallerUrlAndWhatsNew()
        {
            string output = Check(Manifest("1.0.5"), Manifest("1.1.0", @"^1\.0\.", @"^1\."));

            Assert.Contains("installed: 1.0.5", output);
            Assert.Contains("latest: 1.1.0", output);
            Assert.Contains("installer: http://127.0.0.1/setup-1.1.0.exe", output);
            Assert.Contains("whatsnew: [\"1.1.0 notes\"]", output);
        }
    }
}
