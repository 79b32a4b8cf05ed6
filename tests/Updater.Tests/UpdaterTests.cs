using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace Updater.Tests
{
    /// <summary>011_Updater, run as the program (Program.Main) from a temporary program folder.</summary>
    public class UpdaterTests
    {
        static string Arg(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json));

        [Fact]
        public void ShowUpdate_ParsesBase64JsonArgument_AndCancelCloses()
        {
            using (var box = new Sandbox())
            {
                string output = box.Run(40000, "Driver.exe", "Updater.exe", "BtnCancel",
                    Arg("{\"version\":\"2.0.1\",\"versionRemark\":\"修复若干问题\",\"versionUrl\":\"http://127.0.0.1:9/x.zip\"}"));

                Assert.Contains("LblNewVersion= V2.0.1", output);
                Assert.Contains("TbVersionRemark=修复若干问题", output);
                Assert.False(File.Exists(box["update.zip"]));
            }
        }

        [Fact]
        public void StartUpdate_DownloadsZip_UnzipsOverProgramFolder_RestartsProcess()
        {
            using (var box = new Sandbox())
            using (var server = new Loopback())
            {
                File.WriteAllText(box["readme.txt"], "old");
                box.Script("Tzzs.exe", "echo old > \"" + box["started.txt"] + "\"");
                var zip = new MemoryStream();
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                {
                    foreach (var entry in new[] { new[] { "readme.txt", "new" }, new[] { "sub/data.txt", "v2" },
                        new[] { "Tzzs.exe", "#!/bin/sh\necho new > \"" + box["started.txt"] + "\"\n" } })
                        using (var w = new StreamWriter(archive.CreateEntry(entry[0]).Open())) w.Write(entry[1]);
                }
                server.Files["/pkg/update-2.0.1.zip"] = zip.ToArray();

                box.Run(60000, "Driver.exe", "Updater.exe", "BtnStartUpdate",
                    Arg("{\"Version\":\"2.0.1\",\"VersionRemark\":\"r\",\"VersionUrl\":\"" + server.Url + "pkg/update-2.0.1.zip\"}"), "Tzzs");

                Assert.Equal("new", File.ReadAllText(box["readme.txt"]));
                Assert.Equal("v2", File.ReadAllText(box["sub/data.txt"]));
                Assert.False(File.Exists(box["update.zip"]));
                Assert.True(Sandbox.WaitFor(() => File.Exists(box["started.txt"]) && File.ReadAllText(box["started.txt"]).Trim() == "new", 15000));
            }
        }

        [Fact]
        public void StartUpdate_PackageThatDoesNotUnzip_IsKept_AndProgramIsNotStarted()
        {
            using (var box = new Sandbox())
            using (var server = new Loopback())
            {
                box.Script("Tzzs.exe", "echo started > \"" + box["started.txt"] + "\"");
                server.Put("/pkg/update-2.0.1.zip", "not a zip archive");

                string output = box.Run(60000, "Driver.exe", "Updater.exe", "BtnStartUpdate",
                    Arg("{\"Version\":\"2.0.1\",\"VersionRemark\":\"r\",\"VersionUrl\":\"" + server.Url + "pkg/update-2.0.1.zip\"}"), "Tzzs");

                Assert.Contains("MessageBox=提示", output);
                Assert.True(File.Exists(box["update.zip"]));
                Assert.False(Sandbox.WaitFor(() => File.Exists(box["started.txt"]), 3000));
            }
        }

        [Fact]
        public void Clear_EndsProgramsOfTheFolder_AndDeletesLeftoverPackage()
        {
            using (var box = new Sandbox())
            {
                File.Copy("/bin/sleep", box["Tzzs.exe"]);
                var program = Process.Start(box["Tzzs.exe"], "60");
                box.Track(program);
                File.WriteAllText(box["update.zip"], "partial");

                box.Run(40000, "Driver.exe", "Updater.exe", "-", "clear");

                Assert.True(program.WaitForExit(15000));
                Assert.False(File.Exists(box["update.zip"]));
            }
        }
    }
}
