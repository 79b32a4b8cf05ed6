using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Chromium.WebBrowser;
using MiraTec;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiraTec.Tests
{
	/// <summary>Loopback fake of the distribution server: answers from routes "METHOD /path", records every request.</summary>
	public class FakeServer
	{
		public class Req { public string Method, Path, Query, Body; public byte[] Bytes; public NameValueCollectionLite Headers = new NameValueCollectionLite(); }
		public class NameValueCollectionLite : Dictionary<string, string> { public NameValueCollectionLite() : base(StringComparer.OrdinalIgnoreCase) { } }
		public readonly ConcurrentQueue<Req> Requests = new ConcurrentQueue<Req>();
		public readonly ConcurrentDictionary<string, Func<Req, Tuple<int, string, byte[]>>> Routes = new ConcurrentDictionary<string, Func<Req, Tuple<int, string, byte[]>>>();
		public readonly string Url;
		private readonly HttpListener listener = new HttpListener();

		public FakeServer()
		{
			Url = "http://127.0.0.1:" + Host.FreePort();
			// Any host name on this port: the fake also answers as the proxy for outside hosts (e.g. xiti).
			listener.Prefixes.Add(Url.Replace("127.0.0.1", "*") + "/");
			listener.Start();
			new Thread(Loop) { IsBackground = true }.Start();
		}

		public void Json(string route, string json, int status = 200) { Routes[route] = r => Tuple.Create(status, "application/json", Encoding.UTF8.GetBytes(json)); }
		public void File(string route, byte[] data) { Routes[route] = r => Tuple.Create(200, "application/octet-stream", data); }
		public IEnumerable<Req> Got(string method, string path) { return Requests.Where(r => r.Method == method && r.Path == path); }

		private void Loop()
		{
			while (true)
			{
				HttpListenerContext c = listener.GetContext();
				ThreadPool.QueueUserWorkItem(_ =>
				{
					var ms = new MemoryStream();
					c.Request.InputStream.CopyTo(ms);
					var req = new Req { Method = c.Request.HttpMethod, Path = c.Request.Url.AbsolutePath, Query = c.Request.Url.Query, Bytes = ms.ToArray() };
					req.Body = Encoding.UTF8.GetString(req.Bytes);
					foreach (string k in c.Request.Headers.AllKeys) req.Headers[k] = c.Request.Headers[k];
					Requests.Enqueue(req);
					Func<Req, Tuple<int, string, byte[]>> route;
					var answer = Routes.TryGetValue(req.Method + " " + req.Path, out route) ? route(req) : Tuple.Create(404, "text/plain", new byte[0]);
					c.Response.StatusCode = answer.Item1;
					c.Response.ContentType = answer.Item2;
					c.Response.ContentLength64 = answer.Item3.Length;
					c.Response.OutputStream.Write(answer.Item3, 0, answer.Item3.Length);
					c.Response.Close();
				});
			}
		}
	}

	/// <summary>
	/// The program as Program.Main joins it: CEF stand-in initialised with its loopback port, shelf.db in a
	/// temporary data root, the main form GARDEVEL on its own UI thread, the server URL on the fake.
	/// Requests go to the stand-in's port as http://localhost/... through GARDEVEL's handlers.
	/// </summary>
	public static class Host
	{
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "miratec-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
		public static readonly FakeServer Server;
		public static readonly DatabaseHelper Db;
		private static readonly int port;
		private static readonly StringBuilder js = new StringBuilder();
		private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

		static Host()
		{
			Directory.CreateDirectory(Root);
			typeof(PathHelper).GetField("localStoragePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Root);
			SetSetting("ImportJDP", Path.Combine(Root, "import"));
			Server = new FakeServer();
			Config.PubDistribURL = Server.Url;
			// The fake is the API server and the file host at once (two hosts in real use): the synchro opens its next
			// request while the previous response is still open, so the default 2 connections per host can run out.
			ServicePointManager.DefaultConnectionLimit = 16;
			Config.UpdateURL = Server.Url + "/update.json";
			// Rights: every book asked for is granted, except "old" (its licence has run out).
			Server.Routes["PUT /api/1.7/user/books/download-counter"] = r => Tuple.Create(200, "application/json", Encoding.UTF8.GetBytes(
				"{" + string.Join(",", Newtonsoft.Json.Linq.JObject.Parse(r.Body)["books"].Select(b => "\"" + b + "\":{\"status\":" + ((string)b != "old" ? "true" : "false") + "}")) + "}"));
			port = FreePort();
			Environment.SetEnvironmentVariable("CHROMIUMFX_STANDIN_PORT", port.ToString());
			Console.SetOut(new Capture(Console.Out));
			ChromiumWebBrowser.Initialize();
			Db = new DatabaseHelper(PathHelper.GetUsersDataRootFolder());
			Db.preferences.updateMode();
			Db.preferences.updateContext();
			// The UI thread must not touch Host's statics while this constructor runs (it would wait for it).
			var ready = new ManualResetEvent(false);
			Exception failure = null;
			GARDEVEL form = null;
			DatabaseHelper db = Db;
			var ui = new Thread(() =>
			{
				try
				{
					form = new GARDEVEL(db);
					form.Load += (s, e) => ready.Set();
					Application.Run(form);
				}
				catch (Exception e) { failure = e; ready.Set(); }
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			ui.Start();
			ready.WaitOne(30000);
			if (failure != null) throw failure;
		}

		public static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int p = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return p;
		}

		public static void SetSetting(string name, object value)
		{
			var settings = (System.Configuration.ApplicationSettingsBase)typeof(GARDEVEL).Assembly.GetType("MiraTec.Properties.Settings").GetProperty("Default").GetValue(null);
			settings[name] = value;
		}

		/// <summary>Sends a request to the program (path below http://localhost) and returns status, body bytes and headers.</summary>
		public static Tuple<int, byte[], HttpResponseMessage> Send(string method, string path, string body = null, string contentType = null, params string[] headers)
		{
			var msg = new HttpRequestMessage(new HttpMethod(method), "http://127.0.0.1:" + port + path);
			if (body != null)
			{
				msg.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(body));
				if (contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
			}
			for (int i = 0; i + 1 < headers.Length; i += 2) msg.Headers.TryAddWithoutValidation(headers[i], headers[i + 1]);
			var res = http.SendAsync(msg).Result;
			return Tuple.Create((int)res.StatusCode, res.Content.ReadAsByteArrayAsync().Result, res);
		}

		public static string Text(this Tuple<int, byte[], HttpResponseMessage> r) { return Encoding.UTF8.GetString(r.Item2); }

		public static string Multipart(params string[] parts)
		{
			var sb = new StringBuilder();
			foreach (var p in parts) sb.Append("--XBOUNDARY\r\nContent-Disposition: form-data; name=\"p\"\r\n\r\n").Append(p).Append("\r\n");
			return sb.Append("--XBOUNDARY--\r\n").ToString();
		}

		public const string MultipartType = "multipart/form-data; boundary=XBOUNDARY";

		/// <summary>JS events the program sent to the page so far.</summary>
		public static string Js { get { lock (js) return js.ToString(); } }

		public static bool WaitFor(Func<bool> condition, int ms = 20000)
		{
			var until = DateTime.Now.AddMilliseconds(ms);
			while (!condition()) { if (DateTime.Now > until) return false; Thread.Sleep(50); }
			return true;
		}

		private static bool loggedIn;

		/// <summary>Logs "alice" in through /editorId and /user (the editor key comes first: it keys the credentials).</summary>
		public static void Login()
		{
			if (loggedIn) return;
			Server.Json("GET /api/1.7/editorId", "\"EDITOR-KEY\"");
			Assert.Equal(200, Send("GET", "/pubdistrib/api/1.7/editorId").Item1);
			Server.Json("GET /api/1.7/user", UserJson);
			var r = Send("GET", "/pubdistrib/api/1.7/user?context=web", null, null, "Authorization", Authorization("alice", "secret"));
			Assert.Equal(200, r.Item1);
			loggedIn = true;
		}

		public static string Authorization(string user, string encPwd)
		{
			return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Crypto.EncrytCredential(user) + ":" + encPwd));
		}

		public static string UserJson
		{
			get
			{
				return "{\"username\":\"alice\",\"firstname\":\"Alice\",\"lastname\":\"A\",\"email\":\"a@x\",\"access_token\":\"TOKEN\",\"books\":[" +
					"{\"id\":\"book1\",\"title\":\"Book 1\",\"url_download\":\"" + Server.Url + "/files/book1/book.epub\",\"updated_at\":\"2020-01-01\",\"metadatas\":{\"level\":\"6e\"},\"url_prefix\":\"/epubs/book1/epub\",\"url_cover\":\"/epubs/book1/cover.jpg\",\"expired_at\":\"2999-01-01T00:00:00+00:00\",\"size\":1}," +
					"{\"id\":\"book2\",\"title\":\"Book 2\",\"url_download\":\"" + Server.Url + "/files/book2/book.epub\",\"updated_at\":\"2020-01-01\",\"metadatas\":{\"level\":\"6e\"},\"url_prefix\":\"/epubs/book2/epub\",\"url_cover\":\"/epubs/book2/cover.jpg\"}," +
					"{\"id\":\"old\",\"title\":\"Expired\",\"url_download\":\"" + Server.Url + "/files/old/book.epub\",\"updated_at\":\"2020-01-01\",\"metadatas\":{\"level\":\"6e\"},\"url_prefix\":\"/epubs/old/epub\",\"url_cover\":\"/epubs/old/cover.jpg\",\"expired_at\":\"2001-01-01T00:00:00+00:00\"}]}";
			}
		}

		private class Capture : TextWriter
		{
			private readonly TextWriter inner;
			public Capture(TextWriter w) { inner = w; }
			public override Encoding Encoding { get { return inner.Encoding; } }
			public override void Write(char value) { lock (js) js.Append(value); }
			public override void Write(string value) { lock (js) js.Append(value); }
			public override void WriteLine(string value) { lock (js) js.Append(value).Append('\n'); }
		}
	}
}
