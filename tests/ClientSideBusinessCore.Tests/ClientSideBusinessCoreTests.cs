using ClientSideBusinessCommon;
using ClientSideBusinessCore.BuyerBusiness;
using ClientSideBusinessCore.PddBusiness;
using ClientSideBusinessCore.ServerBusiness;
using ClientSideBusinessCore.WdMallBusiness;
using ClientSideBusinessModels.BuyerModels;
using ClientSideBusinessModels.PddModels;
using ClientSideBusinessModels.WdMallModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StoreTests
{
    public StoreTests()
    {
        AppData.DbPath = Path.Combine(Path.GetTempPath(), "business-" + Guid.NewGuid().ToString("N") + ".db");
    }

    [Fact]
    public void PddShopsAreSavedFoundUpdatedAndDeleted()
    {
        Assert.True(PddMallDbHelper.SavePddMall(new PddMall { MallId = 7, MallName = "O'Neil", MallPwd = "p", MallAccount = "a", MallCookie = "c1" }));
        Assert.True(PddMallDbHelper.SavePddMall(new PddMall { MallId = 7, MallName = "other", MallCookie = "c2" }));
        PddMallDbHelper.SavePddMall(new PddMall { MallId = 8, MallName = "b" });
        var shop = PddMallDbHelper.GetAllMall().Single(m => m.MallId == 7);
        Assert.Equal("O'Neil", shop.MallName);
        Assert.Equal("c2", PddMallDbHelper.GetMallCookie(7));
        Assert.True(PddMallDbHelper.DelPddMallByList(new List<string> { "8", "x" }));
        Assert.True(PddMallDbHelper.DelPddMall(7));
        Assert.Empty(PddMallDbHelper.GetAllMall());
    }

    [Fact]
    public void BuyersAreStoredPerSiteAndCookieUpdateKeepsTheRest()
    {
        Assert.True(BuyerDbHelper.Save(new Buyer { BuyerId = "b1", BuyerName = "n", BuyerInfo = "i", Cookie = "c", Site = BuyerSite.Weidian }));
        Assert.True(BuyerDbHelper.SaveCookie(new Buyer { BuyerId = "b1", BuyerName = "ignored", Cookie = "c2" }));
        Assert.False(BuyerDbHelper.SaveCookie(new Buyer { BuyerId = "" }));
        var buyer = BuyerDbHelper.FindAllBuyer(BuyerSite.Weidian).Single();
        Assert.Equal("n", buyer.BuyerName);
        Assert.Equal("c2", buyer.Cookie);
        Assert.Empty(BuyerDbHelper.FindAllBuyer(BuyerSite.Pdd));
        Assert.True(BuyerDbHelper.Delete("b1"));
        Assert.Null(BuyerDbHelper.FindMallByMallId("b1"));
    }

    [Fact]
    public void WeidianShopsInsertWithoutCredentialsOnCookieSaveAndSaveOverwrites()
    {
        Assert.True(WdMallDbHelper.SaveCookie(new WdMall { MallId = "w1", MallName = "m", Cookie = "c", Account = "acc" }));
        Assert.Null(WdMallDbHelper.FindMallByMallId("w1").Account);
        Assert.True(WdMallDbHelper.Save(new WdMall { MallId = "w1", MallName = "m2", Cookie = "c2", Account = "acc", Password = "pw" }));
        var mall = WdMallDbHelper.FindAllMalls().Single();
        Assert.Equal("m2", mall.MallName);
        Assert.Equal("pw", mall.Password);
        Assert.True(WdMallDbHelper.Delete("w1"));
        Assert.Empty(WdMallDbHelper.FindAllMalls());
    }
}

public class VendorServerTests : IDisposable
{
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    private readonly List<string> requests = new List<string>();
    private string reply;

    public VendorServerTests()
    {
        listener.Start();
        AppData.WebSite = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        AppData.ServerMall = "http://" + AppData.WebSite + "/mall";
        new Thread(Serve) { IsBackground = true }.Start();
    }

    private void Serve()
    {
        try
        {
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream);
                    string line = reader.ReadLine();
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    lock (requests) requests.Add(line);
                    byte[] body = Encoding.UTF8.GetBytes(reply);
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nConnection: close\r\nContent-Length: " + body.Length + "\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public void Dispose()
    {
        listener.Stop();
    }

    private string Url(string path)
    {
        return "http://" + AppData.WebSite + path;
    }

    [Fact]
    public void LoginSetsTheUserOnlyWhenTheServerSendsOne()
    {
        AppData.LoginUser = null;
        reply = "{\"code\":200,\"message\":null,\"data\":null}";
        Assert.False(CloudUtility.UserLogin(Url("/login?u=a"), out string errMsg));
        Assert.Null(AppData.LoginUser);
        reply = "{\"code\":500,\"message\":\"bad password\"}";
        Assert.False(CloudUtility.UserLogin(Url("/login?u=a"), out errMsg));
        Assert.Equal("bad password", errMsg);
        reply = "{\"code\":200,\"data\":{}}";
        Assert.True(CloudUtility.UserLogin(Url("/login?u=a"), out errMsg));
        Assert.NotNull(AppData.LoginUser);
        Assert.Contains("POST /login?u=a HTTP/1.1", requests);
    }

    [Fact]
    public void RegisterNeedsTheRegistrationCodeBeforeAnyRequest()
    {
        reply = "{\"code\":200}";
        AppData.ProxyCode = "";
        Assert.False(CloudUtility.UserRegister(Url("/register"), out string errMsg));
        Assert.Equal("注册码错误", errMsg);
        Assert.Empty(requests);
        AppData.ProxyCode = "agent-1";
        Assert.True(CloudUtility.UserRegister(Url("/register"), out errMsg));
    }

    [Fact]
    public void VerifyCodeTimeAndShopListReadTheEnvelope()
    {
        reply = "{\"code\":403,\"message\":\"too often\"}";
        Assert.False(CloudUtility.GetVerifyCode(Url("/code"), out string errMsg));
        Assert.Equal("too often", errMsg);
        reply = "{\"code\":200,\"data\":5,\"timestamp\":1700000000}";
        Assert.Equal(1700000000L, CloudUtility.GetServiceTime());
        Assert.Contains("POST /time HTTP/1.1", requests);
        reply = "{\"code\":200,\"data\":[{\"MallId\":3,\"MallName\":\"s\"}]}";
        Assert.Equal(3, CloudUtility.GetAllShop(out errMsg).Single().MallId);
        reply = "{\"code\":500}";
        Assert.Empty(CloudUtility.GetAllShop(out errMsg));
        Assert.Equal("获取失败", errMsg);
    }

    [Fact]
    public void AnUnreachableServerGivesNoLoginAndAnEmptyMessage()
    {
        listener.Stop();
        Assert.False(CloudUtility.UserLogin(Url("/login"), out string errMsg));
        Assert.Equal("", errMsg);
    }
}
