// Stand-in for Squirrel.Windows' UpdateManager, UpdateInfo, ReleaseEntry and SquirrelAwareApp
// (not served). The update source is a local folder (or file:// URL) holding a RELEASES file with
// lines "<SHA1> <Name>-<x.y.z>-full.nupkg <size>" and those packages. Installed versions live in
// <RootAppDirectory>\app-<x.y.z>; downloaded packages in <RootAppDirectory>\packages.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Squirrel
{
    [Flags]
    public enum ShortcutLocation
    {
        StartMenu = 1 << 0,
        Desktop = 1 << 1,
    }

    /// <summary>One line of a RELEASES file.</summary>
    public class ReleaseEntry
    {
        public ReleaseEntry(string sha1, string filename, long filesize)
        {
            SHA1 = sha1;
            Filename = filename;
            Filesize = filesize;
            var m = Regex.Match(filename, @"^(?<name>.+?)-(?<version>\d+(\.\d+){1,3})(-full)?\.nupkg$", RegexOptions.IgnoreCase);
            if (!m.Success) throw new FormatException("Not a release package name: " + filename);
            Version = new Version(m.Groups["version"].Value);
        }

        public string SHA1 { get; }
        public string Filename { get; }
        public long Filesize { get; }
        public Version Version { get; }

        public static List<ReleaseEntry> ParseReleaseFile(string text)
        {
            return text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(p => p.Length == 3 && !p[0].StartsWith("#"))
                .Select(p => new ReleaseEntry(p[0], p[1], long.Parse(p[2])))
                .ToList();
        }
    }

    public class UpdateInfo
    {
        public ReleaseEntry CurrentlyInstalledVersion { get; set; }
        public List<ReleaseEntry> ReleasesToApply { get; set; } = new List<ReleaseEntry>();
    }

    public class UpdateManager : IDisposable
    {
        private readonly string updateUrlOrPath;
        private readonly string applicationName;

        public UpdateManager(string urlOrPath, string applicationName = null, string rootDirectory = null, object urlDownloader = null)
        {
            updateUrlOrPath = urlOrPath;
            this.applicationName = applicationName ?? Path.GetFileNameWithoutExtension((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location);
            RootAppDirectory = rootDirectory ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), this.applicationName);
        }

        public string RootAppDirectory { get; }

        private string PackagesDirectory => Path.Combine(RootAppDirectory, "packages");

        private string SourceFolder()
        {
            if (string.IsNullOrEmpty(updateUrlOrPath)) throw new InvalidOperationException("No update source is set.");
            var path = updateUrlOrPath.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(updateUrlOrPath).LocalPath : updateUrlOrPath;
            if (!Directory.Exists(path)) throw new DirectoryNotFoundException("Update source folder not found: " + updateUrlOrPath);
            return path;
        }

        /// <summary>The version this process runs: the entry assembly's version, as Squirrel reads it from app-x.y.z.</summary>
        private Version CurrentVersion()
        {
            var v = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0));
        }

        public Task<UpdateInfo> CheckForUpdate(bool ignoreDeltaUpdates = false, Action<int> progress = null)
        {
            return Task.Run(() =>
            {
                progress?.Invoke(0);
                var releases = ReleaseEntry.ParseReleaseFile(File.ReadAllText(Path.Combine(SourceFolder(), "RELEASES")))
                    .Where(r => r.Filename.EndsWith("-full.nupkg", StringComparison.OrdinalIgnoreCase) || !ignoreDeltaUpdates)
                    .OrderBy(r => r.Version).ToList();
                var current = CurrentVersion();
                var toApply = releases.Where(r => r.Version > current).ToList();
                progress?.Invoke(100);
                return new UpdateInfo
                {
                    CurrentlyInstalledVersion = releases.LastOrDefault(r => r.Version == current),
                    ReleasesToApply = toApply
                };
            });
        }

        public Task DownloadReleases(IEnumerable<ReleaseEntry> releasesToDownload, Action<int> progress = null)
        {
            var list = releasesToDownload.ToList();
            return Task.Run(() =>
            {
                Directory.CreateDirectory(PackagesDirectory);
                var source = SourceFolder();
                for (int i = 0; i < list.Count; i++)
                {
                    var target = Path.Combine(PackagesDirectory, list[i].Filename);
                    File.Copy(Path.Combine(source, list[i].Filename), target, true);
                    string sha1;
                    using (var s = File.OpenRead(target))
                    using (var algo = System.Security.Cryptography.SHA1.Create())
                        sha1 = BitConverter.ToString(algo.ComputeHash(s)).Replace("-", "");
                    if (!string.Equals(sha1, list[i].SHA1, StringComparison.OrdinalIgnoreCase))
                    {
                        File.Delete(target);
                        throw new InvalidDataException("Checksum mismatch for " + list[i].Filename);
                    }
                    progress?.Invoke(100 * (i + 1) / list.Count);
                }
                progress?.Invoke(100);
            });
        }

        /// <summary>Unpacks the newest downloaded package's lib/&lt;framework&gt;/ files into app-x.y.z and returns that folder.</summary>
        public Task<string> ApplyReleases(UpdateInfo updateInfo, Action<int> progress = null)
        {
            return Task.Run(() =>
            {
                var release = updateInfo.ReleasesToApply.OrderBy(r => r.Version).LastOrDefault();
                if (release == null) return updateInfo.CurrentlyInstalledVersion == null ? null : AppDir(updateInfo.CurrentlyInstalledVersion.Version);
                var target = AppDir(release.Version);
                Directory.CreateDirectory(target);
                var root = Path.GetFullPath(target) + Path.DirectorySeparatorChar;
                using (var zip = ZipFile.OpenRead(Path.Combine(PackagesDirectory, release.Filename)))
                {
                    var entries = zip.Entries.Where(e => e.FullName.StartsWith("lib/") && e.Name != "").ToList();
                    for (int i = 0; i < entries.Count; i++)
                    {
                        var relative = string.Join("/", entries[i].FullName.Split('/').Skip(2));
                        var path = Path.GetFullPath(Path.Combine(target, relative));
                        if (!path.StartsWith(root)) throw new InvalidDataException("Package entry outside the app folder: " + entries[i].FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        entries[i].ExtractToFile(path, true);
                        progress?.Invoke(100 * (i + 1) / entries.Count);
                    }
                }
                progress?.Invoke(100);
                return target;
            });
        }

        private string AppDir(Version v) => Path.Combine(RootAppDirectory, "app-" + v.ToString(3));

        private string UninstallKeyPath => @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + applicationName;

        public Task CreateUninstallerRegistryEntry()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(UninstallKeyPath))
            {
                key.SetValue("DisplayName", applicationName);
                key.SetValue("DisplayVersion", CurrentVersion().ToString(3));
                key.SetValue("InstallLocation", RootAppDirectory);
                key.SetValue("UninstallString", "\"" + Path.Combine(RootAppDirectory, "Update.exe") + "\" --uninstall");
            }
            return Task.FromResult(0);
        }

        public void RemoveUninstallerRegistryEntry()
        {
            Registry.CurrentUser.DeleteSubKeyTree(UninstallKeyPath, false);
        }

        /// <summary>Creates a shortcut (a freedesktop .desktop file here) per location; with updateOnly, only existing ones are rewritten.</summary>
        public void CreateShortcutsForExecutable(string exeName, ShortcutLocation locations, bool updateOnly)
        {
            var exe = Path.Combine(Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location), exeName);
            foreach (var file in ShortcutFiles(exeName, locations))
            {
                if (updateOnly && !File.Exists(file)) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "[Desktop Entry]\nType=Application\nName=" + Path.GetFileNameWithoutExtension(exeName) + "\nExec=mono \"" + exe + "\"\n");
            }
        }

        public void RemoveShortcutsForExecutable(string exeName, ShortcutLocation locations)
        {
            foreach (var file in ShortcutFiles(exeName, locations))
                if (File.Exists(file)) File.Delete(file);
        }

        private IEnumerable<string> ShortcutFiles(string exeName, ShortcutLocation locations)
        {
            var name = Path.GetFileNameWithoutExtension(exeName) + ".desktop";
            var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            Func<Environment.SpecialFolder, string, string> folder = (f, fallback) =>
            {
                var p = Environment.GetFolderPath(f);
                return string.IsNullOrEmpty(p) ? Path.Combine(home, fallback) : p;
            };
            if (locations.HasFlag(ShortcutLocation.StartMenu)) yield return Path.Combine(folder(Environment.SpecialFolder.Programs, ".local/share/applications"), name);
            if (locations.HasFlag(ShortcutLocation.Desktop)) yield return Path.Combine(folder(Environment.SpecialFolder.DesktopDirectory, "Desktop"), name);
        }

        /// <summary>Starts exePath (or this program again) once the current process has exited.</summary>
        public static Task RestartAppWhenExited(string exeToStart = null)
        {
            var exe = exeToStart ?? (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                try { Process.Start(new ProcessStartInfo(exe) { UseShellExecute = false }); }
                catch (Exception) { }
            };
            return Task.FromResult(0);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Runs the install hooks named by the Squirrel command-line arguments; with none it does nothing.</summary>
    public static class SquirrelAwareApp
    {
        public static void HandleEvents(
            Action<Version> onInitialInstall = null,
            Action<Version> onAppUpdate = null,
            Action<Version> onAppObsoleted = null,
            Action<Version> onAppUninstall = null,
            Action onFirstRun = null)
        {
            var args = Environment.GetCommandLineArgs().Skip(1).ToArray();
            if (args.Length == 0) return;
            var hooks = new Dictionary<string, Action<Version>>
            {
                { "--squirrel-install", onInitialInstall },
                { "--squirrel-updated", onAppUpdate },
                { "--squirrel-obsolete", onAppObsoleted },
                { "--squirrel-uninstall", onAppUninstall },
            };
            if (hooks.TryGetValue(args[0], out var hook))
            {
                if (args.Length < 2) return;
                hook?.Invoke(new Version(args[1]));
                // Squirrel ends the process after a hook: the installer waits for it.
                Environment.Exit(0);
            }
            if (args[0] == "--squirrel-firstrun")
                onFirstRun?.Invoke();
        }
    }
}
