// Example for 020_part's UpdateChecker: checks a repository for an update and prints the statuses and the result,
// then the versions, the installer URL and what's new.
// Usage: UpdateCheckerExample repositoryUrl [folderName]. The installed manifest lies beside this program, the latest
// one is repositoryUrl + its name.
using System;
using System.Web.Script.Serialization;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: UpdateCheckerExample repositoryUrl [folderName] (manifest name " + StringLookup.Get(-1288972556) + ")");
            return 1;
        }
        UpdateChecker checker = new UpdateChecker(args[0], args.Length > 1 ? args[1] : "UpdateCheckerExample");
        checker.AddStatusHandler((s, e) => Console.WriteLine("status " + e.GetLevel() + ": " + e.GetMessage()));
        CheckResult result = checker.CheckForUpdate();
        Console.WriteLine("result: " + result);
        // Nothing: the check failed (download, a malformed manifest...), so the manifests are not read again.
        if (result != CheckResult.Nothing && checker.LoadManifest(false) != null && checker.LoadManifest(true) != null)
        {
            Console.WriteLine("installed: " + checker.GetInstalledVersion());
            Console.WriteLine("latest: " + checker.GetLatestVersion());
            Console.WriteLine("installer: " + checker.GetInstallerUrl());
            Console.WriteLine("whatsnew: " + new JavaScriptSerializer().Serialize(checker.LoadManifest(true).whatsnew));
        }
        return 0;
    }
}
