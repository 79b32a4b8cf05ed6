using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WeiboSafe.com.bellatia.weibosafe.service;
using WeiboSafe.com.bellatia.weibosafe.utils;
using WeiboSafe.com.bellatia.weibosafe.windows;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A loopback HTTP server that also serves as the proxy for weibo.com: it records each request line and body.</summary>
class FakeServer : IDisposable
{
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    public readonly List<string> Requests = new List<string>();
    public Func<string, string> Reply;

    public FakeServer()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public string Url => "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;

    private void Serve()
    {
        try
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.UTF8);
                    string line = reader.ReadLine(), header;
                    int length = 0;
                    while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                        if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(header.Substring(15).Trim());
                    var body = new char[length];
                    for (int read = 0; read < length;) read += reader.Read(body, read, length - read);
                    string request = line + "\n" + new string(body);
                    lock (Requests) Requests.Add(request);
                    byte[] reply = Encoding.UTF8.GetBytes(Reply(request));
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nConnection: close\r\nContent-Length: " + reply.Length + "\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(reply, 0, reply.Length);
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
}

public class ForwardAddTaskWindowTests : IDisposable
{
    private readonly FakeServer weibo = new FakeServer();

    private static string Post(string mid, string from, string content, string reason)
    {
        return "<div action-type=\"feed_list_item\" mid=\"" + mid + "\"><div class=\"WB_from S_txt2\">" + from + "</div>" +
               "<div node-type=\"feed_list_content\">" + content + "</div>" +
               (reason == null ? "" : "<div node-type=\"feed_list_reason\">" + reason + "</div>") + "</div>";
    }

    public ForwardAddTaskWindowTests()
    {
        WebRequest.DefaultWebProxy = new WebProxy(weibo.Url);
        SysUtils.uid = "1234567890";
        SysUtils.statusUrl = "http://weibo.com/1234567890/profile";
        SysUtils.weiboCookie = "SUB=abc";
        SysUtils.secondCount = 1;
    }

    public void Dispose()
    {
        WebRequest.DefaultWebProxy = null;
        weibo.Dispose();
    }

    private static object Field(object owner, string name)
    {
        return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    private static void Call(object owner, string name, params object[] args)
    {
        owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);
    }

    [Fact]
    public void LoadsTheOriginalPostsPicksOneAndHandsItToTheOwner()
    {
        string page1 = Post("4000000000000001", "10-1 来自 web", "hello <b>world</b>", null) + Post("4000000000000002", "10-2", "second", "reason text");
        weibo.Reply = request => request.Contains("pagebar=1")
            ? "{\"code\":\"100000\",\"msg\":\"\",\"data\":\"short\"}"
            : "{\"code\":\"100000\",\"msg\":\"\",\"data\":" + "\"" + (request.Contains("pre_page=0") ? page1 : page1.PadRight(120)).Replace("\"", "\\\"") + "\"" + "}";
        var owner = new ForwardMyTaskWindow();
        var window = new ForwardAddTaskWindow(owner);
        window.Show();
        Application.DoEvents();
        var grid = (DataGridView)Field(window, "dataGridView1");
        Assert.Equal(4, grid.Rows.Count);
        Assert.Equal("4000000000000001", grid.Rows[0].Cells[0].Value);
        Assert.Equal("10-1 来自 web      hello world ", grid.Rows[0].Cells[3].Value);
        Assert.Equal("10-2      second reason text", grid.Rows[1].Cells[3].Value);
        Assert.Equal("请从下面的原创微博中选择", ((GroupBox)Field(window, "groupBox1")).Text);
        Assert.Equal(3, weibo.Requests.Count);
        Assert.Contains("GET http://weibo.com/p/aj/v6/mblog/mbloglist?ajwvr=6", weibo.Requests[0]);
        Assert.Contains("&id=1005051234567890&", weibo.Requests[0]);

        Call(window, "dataGridView1_CellClick", grid, new DataGridViewCellEventArgs(1, 0));
        Call(window, "dataGridView1_CellClick", grid, new DataGridViewCellEventArgs(1, 1));
        Assert.Equal(false, grid.Rows[0].Cells[1].Value);
        Call(window, "choose_Click", null, EventArgs.Empty);
        Assert.Equal("4000000000000002", owner.ChosenId);
        Assert.True(window.IsDisposed);
        owner.Dispose();
    }

    [Fact]
    public void AShortFirstReplyEndsTheLoadWithNoRows()
    {
        weibo.Reply = request => "{\"code\":\"100000\",\"msg\":\"\",\"data\":\"<div></div>\"}";
        var window = new ForwardAddTaskWindow(null);
        window.Show();
        Application.DoEvents();
        Assert.Empty(((DataGridView)Field(window, "dataGridView1")).Rows);
        Assert.Single(weibo.Requests);
        window.Dispose();
    }

    [Fact]
    public void PostIdsBecomeTheBase62LinkCode()
    {
        Assert.Equal("z0JH2lOMb", WeiboHelper.Id2Mid("3501756485200075"));
        Assert.Equal("1", WeiboHelper.Id2Mid("1"));
        Assert.Equal("10001", WeiboHelper.Id2Mid("10000001"));
    }
}

public class PointsTests : IDisposable
{
    private readonly FakeServer vendor = new FakeServer();

    public PointsTests()
    {
        SysUtils.srvurl = vendor.Url + "/qlws";
        SysUtils.type = "";
    }

    public void Dispose()
    {
        vendor.Dispose();
    }

    [Fact]
    public void TooFewPointsDisableTheButton()
    {
        vendor.Reply = request => "{\"stat\":1,\"msg\":\"\",\"data\":{\"fintegral\":1,\"ftype\":\"1\"}}";
        var button = new Button { Text = "开始" };
        SysUtils.checkIntegral(button);
        Assert.False(button.Enabled);
        Assert.Equal("积分不足  ", button.Text);
        Assert.StartsWith("POST /qlws/cclient/v_info.jhtml", vendor.Requests[0]);
    }

    [Fact]
    public void UnlimitedAccountsPassAndSkipTheDeduction()
    {
        vendor.Reply = request => "{\"stat\":1,\"msg\":\"\",\"data\":{\"fintegral\":0,\"ftype\":\"3\"}}";
        var button = new Button();
        SysUtils.checkIntegral(button);
        Assert.True(button.Enabled);
        Assert.True(SysUtils.subIntegral("zf", "1", 5));
        Assert.Single(vendor.Requests);
    }

    [Fact]
    public void ADeductionSendsTheFormAndKeepsTheNewBalance()
    {
        vendor.Reply = request => "{\"stat\":1,\"msg\":\"\",\"data\":{\"fintegral\":95}}";
        Assert.True(SysUtils.subIntegral("zf", "2", 5));
        Assert.Equal(95, SysUtils.integral);
        Assert.EndsWith("\ntype=zf&recordtype=2&count=5", vendor.Requests[0]);
    }
}
