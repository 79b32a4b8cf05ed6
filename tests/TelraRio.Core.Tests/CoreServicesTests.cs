using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Lync.Model;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The 013 services built and joined the way LyncIntegrationApplication's ApplicationInstance does.</summary>
sealed class Core : IDisposable
{
    public LyncProxy Lync;
    public ApplicationEnvironment Environment;
    public CacheService Cache;
    public PlatformService Platform;
    public AccountService Account;

    public static string CacheFolder
    {
        get { return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "TelraRio.Core.Tests"); }
    }

    public static CacheService NewCache(ApplicationEnvironment environment)
    {
        var cache = new CacheService { ApplicationEnvironment = environment };
        cache.RegisterCacheOperator(new CacheObjectProperty("AuthenticationInfo", typeof(AuthenticationInfo)));
        cache.RegisterCacheOperator(new CacheObjectProperty("AccountInfo", typeof(AccountInfo)));
        cache.Initialize();
        return cache;
    }

    /// <summary>
    /// The chat client is signed in, as it is while the program is used. (A LyncProxy polls until a sign-in, and
    /// a polling thread left at the end would keep Mono from unloading the test domain.)
    /// </summary>
    public static LyncClient SignedIn()
    {
        LyncClient client = LyncClient.GetClient();
        if (client.State != ClientState.SignedIn)
            client.SignIn("sip:me@example.test");
        return client;
    }

    /// <summary>Starts the services; cachedToken (if given) is what an earlier run left on disk.</summary>
    public Core(AuthenticationInfo cachedToken = null)
    {
        SignedIn();
        foreach (string name in new[] { "AuthenticationInfo", "AccountInfo" })
            File.Delete(Path.Combine(CacheFolder, name));
        Lync = new LyncProxy();
        Lync.Initialize();
        Environment = new ApplicationEnvironment { LyncProxy = Lync };
        Environment.Initialize();
        Cache = NewCache(Environment);
        if (cachedToken != null)
        {
            cachedToken.LyncUserId = cachedToken.LyncUserId ?? Environment.LyncUserId;
            Cache.SaveCache("AuthenticationInfo", cachedToken);
        }
        Platform = new PlatformService { ApplicationEnvironment = Environment, CacheService = Cache, LyncProxy = Lync };
        Platform.Initialize();
        Account = new AccountService { PlatformService = Platform, CacheService = Cache };
        Account.Initialize();
    }

    public static AuthenticationInfo Token(string access, TimeSpan validFor)
    {
        return new AuthenticationInfo { AccessToken = access, RefreshToken = "R0", TokenExpireUtcTime = DateTime.UtcNow.Add(validFor).Ticks.ToString() };
    }

    public void Dispose() { Lync.Dispose(); }
}

public class LaunchParameterTests
{
    [Theory]
    [InlineData("x|<sip:bob@example.test>|Call", "bob@example.test", "Call")]
    [InlineData("a|b|sip:bob@example.test;opaque=1|Meeting", "bob@example.test", "Meeting")]
    public void NotifyRaisesContactAndActionType(string message, string contact, string action)
    {
        var environment = new ApplicationEnvironment();
        ApplicationParametersUpdatedEventArgs raised = null;
        environment.ApplicationParametersUpdated += (o, e) => raised = e;

        environment.Notify(message.Split('|'));

        Assert.Equal(contact, raised.ContactId);
        Assert.Equal(action, raised.ActionType);
    }

    [Theory]
    [InlineData("sip:bob@example.test|Call")]
    [InlineData("x|bob@example.test|Call")]
    [InlineData("x|sip:|Call")]
    public void MalformedListThrowsWithoutEvent(string message)
    {
        var environment = new ApplicationEnvironment();
        bool raised = false;
        environment.ApplicationParametersUpdated += (o, e) => raised = true;

        Assert.Throws<ArgumentException>(() => environment.Notify(message.Split('|')));
        Assert.False(raised);
    }
}

public class CacheServiceTests
{
    [Fact]
    public void SavedCacheIsReadAfterRestartAndClearRemovesIt()
    {
        var environment = new ApplicationEnvironment();
        Core.NewCache(environment).SaveCache("AccountInfo", new AccountInfo { AccountId = "acc1", Extension = "101" });

        AccountInfo read = Core.NewCache(environment).RetrieveCache<AccountInfo>("AccountInfo");
        Assert.Equal("acc1", read.AccountId);
        Assert.Equal("101", read.Extension);

        Core.NewCache(environment).ClearCache("AccountInfo");
        Assert.Null(Core.NewCache(environment).RetrieveCache<AccountInfo>("AccountInfo"));
    }

    [Fact]
    public void UnregisteredNameIsRefusedAndNotKept()
    {
        CacheService cache = Core.NewCache(new ApplicationEnvironment());

        Assert.Throws<CacheOperationException>(() => cache.SaveCache("Unknown", "x"));
        Assert.Throws<CacheOperationException>(() => cache.RetrieveCache<string>("Unknown"));
    }

    public class PartnerAccountInfo : AccountInfo { }

    [Fact]
    public void FailedSaveLeavesNoFileThatBreaksLaterReads()
    {
        var environment = new ApplicationEnvironment();
        Assert.Throws<CacheOperationException>(() => Core.NewCache(environment).SaveCache("AccountInfo", new PartnerAccountInfo { AccountId = "acc1" }));

        Assert.Null(Core.NewCache(environment).RetrieveCache<AccountInfo>("AccountInfo"));
    }
}

public class LoggerTests
{
    [Fact]
    public void EntriesLoggedAtOnceFromSeveralThreadsAreAllWritten()
    {
        string tag = Guid.NewGuid().ToString("N");
        System.Threading.Tasks.Parallel.For(0, 200, i => LogFactory.GetLogger().Debug(tag));

        string text = File.ReadAllText(Path.Combine(Core.CacheFolder, "log"));
        Assert.Equal(200, (text.Length - text.Replace(tag, "").Length) / tag.Length);
    }
}

public class PlatformServiceTests
{
    static FakeServer Platform()
    {
        var server = FakeServer.Shared("PLATFORM_URL", "", "PLATFORM_URL_AUTH", "authorize", "REDIRECT_URL", "redirect");
        int issued = 0;
        server.Reply = r =>
        {
            switch (r.Path)
            {
                case "/oauth/token":
                    issued++;
                    return Tuple.Create(200, "{\"access_token\":\"A" + issued + "\",\"refresh_token\":\"R" + issued + "\",\"expires_in\":3600}");
                case "/oauth/revoke": return Tuple.Create(200, "");
                case "/v1.0/account/~": return Tuple.Create(200, "{\"id\":\"acc9\",\"mainNumber\":\"+15550100\"}");
                case "/v1.0/account/~/extension/~": return Tuple.Create(200, "{\"id\":\"ext7\",\"extensionNumber\":\"101\",\"name\":\"Ann Lee\"}");
            }
            return Tuple.Create(404, "");
        };
        return server;
    }

    [Fact]
    public void AuthenticateFetchesAccountRefreshAndRevokeClear()
    {
        using (FakeServer server = Platform())
        using (var core = new Core())
        {
            Assert.False(core.Platform.IsAuthenticated);
            Assert.Equal(server.Url + "authorize?client_id=client-1&response_type=code&brand_id=1210", core.Platform.AuthURL);

            core.Platform.Authenticate("code-1");

            Assert.True(core.Platform.IsAuthenticated);
            FakeServer.Request[] sent = server.Take();
            FakeServer.Request token = sent[0];
            Assert.Equal("POST", token.Method);
            Assert.Equal("authorization_code", token.Form("grant_type"));
            Assert.Equal("code-1", token.Form("code"));
            Assert.Equal("client-1", token.Form("client_id"));
            Assert.Equal(server.Url + "redirect", token.Form("redirect_uri"));
            Assert.False(token.Headers.ContainsKey("Authorization"));
            Assert.Equal("A1", core.Platform.GetAuthenticationInfo().AccessToken);

            // AuthenticateCompleted → account and extension fetched with the new token.
            Assert.All(sent.Skip(1), r => Assert.Equal("A1", r.QueryValue("access_token")));
            AccountInfo account = core.Account.GetAccountInfo();
            Assert.Equal("acc9", account.AccountId);
            Assert.Equal("+15550100", account.MainCompanyNumber);
            Assert.Equal("101", account.Extension);
            Assert.Equal("Ann Lee", account.Name);

            core.Platform.RefreshToken();
            FakeServer.Request refresh = server.Take().Single();
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("client-1:<CLIENT_SECRET>")), refresh.Headers["Authorization"]);
            Assert.Equal("refresh_token", refresh.Form("grant_type"));
            Assert.Equal("R1", refresh.Form("refresh_token"));
            Assert.Equal("A2", core.Platform.GetAuthenticationInfo().AccessToken);

            bool revoked = false;
            core.Platform.RevokeCompleted += (o, e) => revoked = true;
            core.Platform.Revoke();

            Assert.Equal("A2", server.Take().Single(r => r.Path == "/oauth/revoke").Form("token"));
            Assert.True(revoked);
            Assert.False(core.Platform.IsAuthenticated);
            Assert.Throws<InvalidOperationException>(() => core.Account.GetAccountInfo());
            Assert.Null(Core.NewCache(core.Environment).RetrieveCache<AuthenticationInfo>("AuthenticationInfo"));
        }
    }

    [Theory]
    [InlineData(200, true)]
    [InlineData(400, false)]
    public void TokenNearExpiryIsRefreshedAtStartOrDropped(int status, bool authenticated)
    {
        using (FakeServer server = Platform())
        {
            var reply = server.Reply;
            server.Reply = r => status == 200 ? reply(r) : Tuple.Create(status, "{}");
            using (var core = new Core(Core.Token("A0", TimeSpan.FromSeconds(30))))
            {
                Assert.Equal(authenticated, core.Platform.IsAuthenticated);
                Assert.Equal("R0", server.Take()[0].Form("refresh_token"));
                AuthenticationInfo cached = Core.NewCache(core.Environment).RetrieveCache<AuthenticationInfo>("AuthenticationInfo");
                Assert.Equal(authenticated ? "A1" : null, cached == null ? null : cached.AccessToken);
            }
        }
    }

    [Fact]
    public void TokenOfAnotherLyncUserIsDroppedAtStart()
    {
        using (FakeServer server = Platform())
        {
            AuthenticationInfo cached = Core.Token("A0", TimeSpan.FromHours(1));
            cached.LyncUserId = "sip:former@example.test";
            using (var core = new Core(cached))
            {
                Assert.False(core.Platform.IsAuthenticated);
                Assert.Null(Core.NewCache(core.Environment).RetrieveCache<AuthenticationInfo>("AuthenticationInfo"));
            }
        }
    }

    [Fact]
    public void ApiCallErrorStatusThrows()
    {
        using (FakeServer server = Platform())
        using (var core = new Core(Core.Token("A0", TimeSpan.FromHours(1))))
        {
            Assert.True(core.Platform.IsAuthenticated);
            Assert.Throws<PlatformServiceErrorException>(() => core.Platform.ApiCall("nothing", null));
        }
    }
}

public class ZoomServiceTests
{
    static ZoomService Zoom(FakeServer server)
    {
        var zoom = new ZoomService { ApplicationEnvironment = new ApplicationEnvironment() };
        zoom.Initialize();
        return zoom;
    }

    [Fact]
    public void LoginScheduleLogout()
    {
        using (var server = FakeServer.Shared("ZOOM_BASE_URL", "zoom/"))
        {
            server.Reply = r =>
                r.Path == "/zoom/login" ? Tuple.Create(200, "{\"result\":{\"zpk\":\"Z1\"}}")
                : r.Path == "/zoom/schedule" ? Tuple.Create(200, "{\"result\":{\"joinUrl\":\"https://join.test/1\",\"number\":\"123\",\"email\":\"Invitation\"}}")
                : Tuple.Create(200, "{}");
            ZoomService zoom = Zoom(server);
            var info = new MeetingInfo { Username = "+15550100", Extension = "101", AccessToken = "A 1&", Topic = "Plan & review", JoinBeforeHost = true, StartType = "video", RequirePassword = false, Password = "pw" };

            string zpk = zoom.Login(info);
            zoom.ScheduleMeeting(info, zpk);
            zoom.Logout(zpk);

            FakeServer.Request[] sent = server.Take();
            Assert.All(sent, r => Assert.Equal("POST", r.Method));
            Assert.Equal(new[] { "/zoom/login", "/zoom/schedule", "/zoom/logout" }, sent.Select(r => r.Path));
            Assert.Equal("A 1&", sent[0].QueryValue("accesstoken"));
            Assert.Equal("98", sent[0].QueryValue("snstype"));
            Assert.Equal("Plan & review", sent[1].QueryValue("topic"));
            Assert.Equal("True", sent[1].QueryValue("option_jbh"));
            Assert.Null(sent[1].QueryValue("password"));
            Assert.Equal("Z1", sent[1].QueryValue("zpk"));
            Assert.Equal("Z1", sent[2].QueryValue("zpk"));
            Assert.Equal("https://join.test/1", info.JoinURL);
            Assert.Equal("123", info.MeetingNumber);
            Assert.Equal("Invitation", info.Message);
        }
    }

    [Theory]
    [InlineData("{\"errorMessage\":\"Token expired\"}", "Token expired")]
    [InlineData("{}", "Zoom server returns error.")]
    public void ErrorReplyThrowsZoomServiceError(string reply, string message)
    {
        using (var server = FakeServer.Shared("ZOOM_BASE_URL", "zoom/"))
        {
            server.Reply = r => Tuple.Create(200, reply);
            ZoomService zoom = Zoom(server);

            var error = Assert.Throws<ZoomServiceErrorException>(() => zoom.Login(new MeetingInfo()));
            Assert.Equal(message, error.Message);
            Assert.Throws<ZoomServiceErrorException>(() => zoom.ScheduleMeeting(new MeetingInfo(), "Z1"));
        }
    }
}

public class LyncServicesTests
{
    [Fact]
    public void ProxyFollowsSignInAndSignOut()
    {
        LyncClient client = Core.SignedIn();
        client.SignOut();
        using (var proxy = new LyncProxy())
        try
        {
            var signedIn = new ManualResetEventSlim();
            var signedOut = new ManualResetEventSlim();
            proxy.UserSignIn += (o, e) => signedIn.Set();
            proxy.UserSignOut += (o, e) => signedOut.Set();
            proxy.Initialize();
            Assert.False(proxy.IsSignedIn);
            Assert.Throws<LyncNotSignedInException>(() => proxy.GetLyncClient());

            client.SignIn("sip:me@example.test");
            Assert.True(signedIn.Wait(5000));
            Assert.Equal("sip:me@example.test", proxy.SignedInLyncUser);

            client.SignOut();
            Assert.True(signedOut.Wait(5000));
            Assert.False(proxy.IsSignedIn);
        }
        finally
        {
            Core.SignedIn();
        }
    }

    [Fact]
    public void SearchReturnsPhoneNumbersOnlyWhenAuthenticated()
    {
        LyncClient client = Core.SignedIn();
        var ann = new Contact("sip:ann.lee@example.test");
        ann.SetContactInformation(ContactInformationType.DisplayName, "Ann Lee");
        ann.AddEndpoint(ContactEndpointType.WorkPhone, "+15550101");
        ann.AddEndpoint(ContactEndpointType.MobilePhone, "+15550102");
        ann.AddEndpoint(ContactEndpointType.WorkPhone, "+15550103");
        ann.AddEndpoint(ContactEndpointType.VoiceMail, "+15550109");
        client.ContactManager.AddContact(ann);

        using (var core = new Core(Core.Token("A0", TimeSpan.FromHours(1))))
        {
            var contacts = new ContactService { LyncProxy = core.Lync, PlatformService = core.Platform };
            contacts.Initialize();

            ContactWithPhoneNumbers found = contacts.Search("ann").Single();

            Assert.Equal("sip:ann.lee@example.test", found.Uri);
            Assert.Equal(new Dictionary<string, string> { { "1WorkPhone", "+15550101" }, { "1MobilePhone", "+15550102" }, { "2WorkPhone", "+15550103" } }, found.PhoneNumbers);
            Assert.Equal("Ann Lee", contacts.GetDisplayName("sip:ann.lee@example.test"));
            Assert.Throws<InvalidContactException>(() => contacts.GetDisplayName("nobody"));
        }

        using (var core = new Core())
        {
            var contacts = new ContactService { LyncProxy = core.Lync, PlatformService = core.Platform };
            Assert.Empty(contacts.Search("ann"));
        }
    }

    [Fact]
    public void SendMessageReusesTheContactsConversation()
    {
        LyncClient client = Core.SignedIn();
        using (var core = new Core())
        {
            var conversations = new ConversationService { LyncProxy = core.Lync, ApplicationEnvironment = core.Environment };
            conversations.Initialize();
            int before = client.ConversationManager.Conversations.Count;

            conversations.SendMessage("sip:carl@example.test", "hello");
            conversations.SendMessage("sip:carl@example.test", "again");

            var conversation = client.ConversationManager.Conversations.Single(c => c.Participants.Any(p => p.Contact.Uri == "sip:carl@example.test"));
            Assert.Equal(before + 1, client.ConversationManager.Conversations.Count);
            Assert.Equal(new[] { "hello", "again" }, conversation.History);
            Assert.Throws<InvalidContactException>(() => conversations.SendMessage("carl", "x"));
        }
    }
}
