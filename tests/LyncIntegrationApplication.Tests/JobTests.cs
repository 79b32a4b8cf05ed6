using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.Lync.Model;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using TelraRio.LyncIntegration;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using TelraRio.LyncIntegration.Service;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartListenerTests
{
    /// <summary>Port 11000 is fixed in the code and ApplicationStarter's tests may hold it: retry until this listener owns it.</summary>
    static ApplicationStartListener Listen(IWindowController window, IApplicationParameterNotification setter)
    {
        for (int attempt = 0; attempt < 60; attempt++)
        {
            var listener = new ApplicationStartListener(window) { ParameterSetter = setter };
            bool failed = false;
            listener.StartListeningFailed += (o, e) => failed = true;
            listener.StartListenning();
            TestApp.Wait(() => failed || (typeof(ApplicationStartListener).GetField("_listener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(listener) as Socket)?.IsBound == true);
            if (!failed) { Thread.Sleep(100); return listener; }
            Thread.Sleep(500);
        }
        throw new TimeoutException("port 11000 stayed busy");
    }

    static void Send(string message)
    {
        using (var client = new TcpClient())
        {
            client.Connect(IPAddress.Loopback, 11000);
            byte[] bytes = Encoding.Unicode.GetBytes(message);
            client.GetStream().Write(bytes, 0, bytes.Length);
            client.GetStream().ReadByte();
        }
    }

    [Fact]
    public void MessageOnPort11000BecomesLaunchParametersAndShowsPanel()
    {
        var environment = new ApplicationEnvironment();
        var window = new FakeWindowController();
        ApplicationParametersUpdatedEventArgs raised = null;
        environment.ApplicationParametersUpdated += (o, e) => raised = e;
        using (Listen(window, environment))
        {
            Send("x|sip:bob@example.test;opaque=1|Conf<EOF>");
            TestApp.Wait(() => window.Shown == 1);
            Assert.Equal("bob@example.test", raised.ContactId);
            Assert.Equal("Conf", raised.ActionType);

            // Without <EOF> the panel is shown and no parameters are read; a malformed list skips the show.
            raised = null;
            Send("x|sip:carol@example.test|Call");
            TestApp.Wait(() => window.Shown == 2);
            Assert.Null(raised);
            Send("x|carol|Call<EOF>");
            Send("x|sip:dan@example.test|Call<EOF>");
            TestApp.Wait(() => raised != null);
            Assert.Equal("dan@example.test", raised.ContactId);
            Assert.Equal(3, window.Shown);
        }
    }
}

public class PanelTests
{
    static LoginViewModel _login;
    static FunctionContainerViewModel _functions;

    [Fact]
    public void SignInPageRedirectAuthenticatesWithTheCode()
    {
        TestApp app = TestApp.Get();
        if (app.Platform.IsAuthenticated) app.Platform.Revoke();
        app.Ui(() => _login = _login ?? new LoginViewModel(app.Services));
        app.Server.Take();

        app.Ui(() => ChromiumFXController.GetWebBrowser("Login").LoadUrl(app.Server.Url + "redirect?code=abc&state=x"));

        TestApp.Wait(() => app.Platform.IsAuthenticated);
        Assert.Equal("abc", app.Server.Take().First(r => r.Path == "/oauth/token").Form("code"));
        // After sign-in the Function browser loads the portal and the Login browser the authorize page again.
        TestApp.Wait(() => ChromiumFXController.GetWebBrowser("Function").Browser.MainFrame.Url == app.Server.Url + "portal/");
        TestApp.Wait(() => ChromiumFXController.GetWebBrowser("Login").Browser.MainFrame.Url == app.Platform.AuthURL);
    }

    [Fact]
    public void ActionTypeSelectsTheMatchingFunction()
    {
        TestApp app = TestApp.Get();
        app.SignIn();
        app.Ui(() => _functions = _functions ?? new FunctionContainerViewModel(app.Services));
        Assert.Equal(new[] { "Call", "Conf" }, _functions.FunctionViewModels.Select(f => f.Name));
        Assert.Equal("Call", _functions.ActiveContent.Name);

        app.Environment.Notify(new[] { "x", "sip:bob@example.test", "Conf" });
        Assert.Equal("Conf", _functions.ActiveContent.Name);
        Assert.True(_functions.ActiveContent.IsSelected);
        Assert.False(_functions.FunctionViewModels[0].IsSelected);

        // An action without a function (Meeting is absent without the chat client's app key) keeps the selection.
        app.Environment.Notify(new[] { "x", "sip:bob@example.test", "Meeting" });
        Assert.Equal("Conf", _functions.ActiveContent.Name);
        Assert.Equal("Create a ReadyConference(Beta)  with this contact", _functions.ActiveContent.Tooltip);
    }
}

public class BridgeTests
{
    [Fact]
    public void EnvironmentAndAccountFunctions()
    {
        TestApp app = TestApp.Get();
        app.SignIn();
        Assert.Equal(app.Server.Url + "server", TestApp.Js("GetServerURL"));
        Assert.Equal(app.Platform.GetAuthenticationInfo().AccessToken, (string)JObject.Parse((string)TestApp.Js("GetAuthenticationData"))["access_token"]);
        Assert.Equal("+15550100", TestApp.Js("GetUserName"));
        Assert.Equal("101", TestApp.Js("GetExtension"));
        Assert.Equal("SYRAFEN", TestApp.Js("GetCompanyBrand"));
    }

    [Fact]
    public void RefreshTokenKeepsThePageTokenAndLogoutOrBadTokenRevokes()
    {
        TestApp app = TestApp.Get();
        app.SignIn();
        string token = "{\"access_token\":\"A-page\",\"refresh_token\":\"R-page\",\"expires_in\":3600}";
        TestApp.Js("RefreshToken", token);
        Assert.Equal(token, TestApp.Js("GetAuthenticationData"));
        Assert.Equal("A-page", app.Platform.GetAuthenticationInfo().AccessToken);

        app.Server.Take();
        TestApp.Js("RefreshToken", "not json");
        Assert.False(app.Platform.IsAuthenticated);
        Assert.Equal("A-page", app.Server.Take().Single(r => r.Path == "/oauth/revoke").Form("token"));

        app.SignIn();
        TestApp.Js("OnBrowserLogout");
        Assert.False(app.Platform.IsAuthenticated);
        TestApp.Wait(() => ChromiumFXController.GetWebBrowser("Function").Browser.MainFrame.Url == "about:blank");
    }

    static LyncClient SignedInLync(TestApp app)
    {
        Assert.True(app.Get<ILyncProxy>("LyncProxy").IsSignedIn);
        return LyncClient.GetClient();
    }

    [Fact]
    public void ContactSearchAndTargetContactName()
    {
        TestApp app = TestApp.Get();
        app.SignIn();
        LyncClient client = SignedInLync(app);
        var bob = new Contact("sip:bob@example.test");
        bob.SetContactInformation(ContactInformationType.DisplayName, "Bob van Stone");
        bob.AddEndpoint(ContactEndpointType.WorkPhone, "+15550111");
        bob.AddEndpoint(ContactEndpointType.VoiceMail, "+15550999");
        client.ContactManager.AddContact(bob);

        JObject found = (JObject)JArray.Parse((string)TestApp.Js("SearchLyncContacts", "bob")).Single();
        Assert.Equal("+15550111", (string)found["1WorkPhone"]);
        Assert.Equal("Bob", (string)found["firstName"]);
        Assert.Equal("Stone", (string)found["lastName"]);
        Assert.Equal("sip:bob@example.test", (string)found["uri"]);
        Assert.Equal(4, found.Count);
        Assert.Null(TestApp.Js("SearchLyncContacts"));

        app.Environment.Notify(new[] { "x", "<sip:bob@example.test>", "Call" });
        Assert.Equal("Bob van Stone", TestApp.Js("GetTargetContactName"));
        Assert.Equal(false, TestApp.Js("GetTargetContactName"));
    }

    [Fact]
    public void SendLyncMessageGoesToTheContactsConversation()
    {
        TestApp app = TestApp.Get();
        LyncClient client = SignedInLync(app);

        TestApp.Js("SendLyncMessage", "sip:eve@example.test", "hello");
        TestApp.Js("SendLyncMessage", "sip:eve@example.test", "again");
        TestApp.Js("SendLyncMessage", "sip:eve@example.test");

        var conversation = client.ConversationManager.Conversations.Single(c => c.Participants.Any(p => p.Contact.Uri == "sip:eve@example.test"));
        Assert.Equal(new[] { "hello", "again" }, conversation.History);
    }

    [Fact]
    public void CreateMeetingSchedulesAndStartsTheMeetingProgramWhenInstalled()
    {
        TestApp app = TestApp.Get();
        app.SignIn();
        string key = app.Environment.GetConfiguration("rcwinmeeting");
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\LyncIntegrationApplicationTests", false);
        object meeting = new object[] { "username", "+15550100", "extension", "101", "accesstoken", "tok", "topic", "Plan",
            "meetingType", "0", "password", "", "enableJoinBeforeHost", true };
        app.Server.Take();

        Assert.Equal(false, TestApp.Js("CheckMeetingInstalled"));
        JObject reply = JObject.Parse((string)TestApp.Js("CreateMeeting", meeting));
        Assert.True((bool)reply["showClipboard"]);
        Assert.Equal("There was a problem in starting the meeting.", (string)reply["caption"]);
        Assert.Contains("Ann Lee's inviting you", (string)reply["content"]);
        Assert.Contains("https://join.test/j/42", (string)reply["content"]);
        Assert.Equal(new[] { "/zoom/login", "/zoom/schedule", "/zoom/logout" }, app.Server.Take().Select(r => r.Path));

        try
        {
            Registry.SetValue(key, "", "/bin/true \"--url=%1\"");
            Assert.Equal(true, TestApp.Js("CheckMeetingInstalled"));
            reply = JObject.Parse((string)TestApp.Js("CreateMeeting", meeting));
            Assert.False((bool)reply["showClipboard"]);
            Assert.Equal("Meeting Scheduled", (string)reply["caption"]);
        }
        finally { Registry.CurrentUser.DeleteSubKeyTree(@"Software\LyncIntegrationApplicationTests", false); }
    }

    [Fact]
    public void CallActivityDrivesPanelPresenceAndMessageBalloonCount()
    {
        TestApp app = TestApp.Get();
        app.SignIn();
        LyncClient client = SignedInLync(app);
        var window = new FakeWindowController();
        var tray = new SystemTrayIconViewModel { PlatformService = app.Platform, WindowController = window,
            ActiveCallMonitor = app.Get<IActiveMonitor>("ActiveMonitor") };
        int counts = 0;
        tray.PropertyChanged += (o, e) => counts += e.PropertyName == "NewTextMessageCount" ? 1 : 0;

        TestApp.Js("HasInboundCall");
        Assert.Equal(1, window.Shown);

        TestApp.Js("OnCallConnected");
        Assert.Equal(ContactAvailability.Busy, client.Self.Contact.GetContactInformation(ContactInformationType.Availability));
        TestApp.Js("OnCallHangup");
        Assert.Equal(ContactAvailability.Available, client.Self.Contact.GetContactInformation(ContactInformationType.Availability));

        TestApp.Js("NotifyNewTextMessage", 3);
        TestApp.Js("NotifyNewTextMessage", 0);
        TestApp.Js("NotifyNewTextMessage", 3);
        Assert.Equal(3, tray.NewTextMessageCount);
        Assert.Equal(1, counts);
    }
}
