using System.IO;
using System.Linq;
using System.Windows.Forms;
using TelraRio.LyncIntegration;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using Xunit;

public class UpdateTests
{
    static string Log()
    {
        using (var reader = new StreamReader(new FileStream(Path.Combine(TestApp.Folder, "log"), FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite)))
            return reader.ReadToEnd();
    }

    /// <summary>
    /// Signs in again (each sign-in runs the update check) and returns what the check logged: once the log holds
    /// expected, or half a second after the index was read when nothing is expected.
    /// </summary>
    static string Check(TestApp app, string expected = null)
    {
        int logged = Log().Length;
        app.Platform.Revoke();
        int requests = app.IndexRequests;
        app.SignIn();
        TestApp.Wait(() => app.IndexRequests > requests);
        if (expected != null) TestApp.Wait(() => Log().Substring(logged).Contains(expected));
        else System.Threading.Thread.Sleep(500);
        return Log().Substring(logged);
    }

    [Fact]
    public void NewerReleaseOnTheIndexIsOfferedUntilSkipped()
    {
        TestApp app = TestApp.Get();
        var cache = app.Get<ICacheService>("CacheService");
        app.ReleaseIndex = "<ul><li><a version=\"1.1.0\" href=\"http://127.0.0.1:1/1.1.0.msi\">1.1</a></li>"
            + "<li><a version=\"1.3.0\" href=\"http://127.0.0.1:1/1.3.0.msi\">1.3</a></li></ul>";
        try
        {
            cache.ClearCache("UpdateInfo");
            // Under Mono the offer stops where the dialog needs WPF's dispatcher: that failure marks the offer.
            Assert.Contains("PresentationFramework", Check(app, "PresentationFramework"));

            app.Ui(() =>
            {
                var dialog = new UpdateNotification(new UpdateManager.LyncUpdate { Version = 130, Link = "http://127.0.0.1:1/1.3.0.msi" },
                    cache, app.Get<IAccountService>("AccountService"));
                dialog.Show();
                dialog.Controls.OfType<Button>().Single(b => b.Text == "Skip").PerformClick();
                Assert.True(dialog.IsDisposed);
            });
            SkipVersion skipped = cache.RetrieveCache<UpdateInfo>("UpdateInfo").SkipVersions.Single();
            Assert.Equal("acc9", skipped.AccountId);
            Assert.Equal("130", skipped.LastSkipVersion);
            Assert.DoesNotContain("update", Check(app));

            app.ReleaseIndex = app.ReleaseIndex.Replace("1.1.0", "1.4.0");
            Assert.Contains("PresentationFramework", Check(app, "PresentationFramework"));
        }
        finally
        {
            app.ReleaseIndex = "<ul></ul>";
            cache.ClearCache("UpdateInfo");
        }
    }
}
