using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MiraTec.Tests
{
	/// <summary>One test per job, each through the program's own handlers (GARDEVEL routing, stand-in lifecycle).</summary>
	public class JobTests
	{
		public JobTests() { Host.Login(); }

		private const string Api = "/pubdistrib/api/1.7";

		[Fact]
		public void Login_online_saves_user_then_offline_login_reads_it_and_refused_login_stays_refused()
		{
			Assert.Equal("alice", Host.Db.currentUser.username);
			string auth = Host.Db.currentUserAuthorizationHeader;
			var creds = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(':');
			Assert.Equal("alice", Crypto.DecrytCredidential(creds[0]));
			Assert.Equal(MiraTec.Model.Users.ACCESS_TOKEN_TAG + "TOKEN", Crypto.DecrytCredidential(creds[1]));
			var sent = Host.Server.Got("GET", "/api/1.7/user").Last();
			Assert.Equal("?context=win7", sent.Query);

			Host.Server.Json("GET /api/1.7/user", "{}", 500);
			var offline = Host.Send("GET", Api + "/user", null, null, "Authorization", Host.Authorization("alice", "secret"));
			Assert.Equal(200, offline.Item1);
			Assert.Equal("book1", (string)JObject.Parse(offline.Text())["books"][0]["id"]);
			Assert.Equal(500, Host.Send("GET", Api + "/user", null, null, "Authorization", Host.Authorization("alice", "wrong")).Item1);

			Host.Server.Json("GET /api/1.7/user", "{}", 401);
			Assert.Equal(401, Host.Send("GET", Api + "/user", null, null, "Authorization", Host.Authorization("alice", "secret")).Item1);
			Host.Server.Json("GET /api/1.7/user", Host.UserJson);
		}

		[Fact]
		public void Preferences_are_saved_and_listed()
		{
			Assert.Equal(204, Host.Send("POST", Api + "/preferences", "{\"theme\":\"dark\",\"zoom\":2}").Item1);
			var listed = Host.Send("GET", Api + "/preferences");
			// only the reading app's own origin may read the answers
			Assert.Equal("http://localhost", listed.Item3.Headers.GetValues("Access-Control-Allow-Origin").Single());
			var prefs = JObject.Parse(listed.Text());
			Assert.Equal("dark", (string)prefs["theme"]);
			Assert.Equal(2, (int)prefs["zoom"]);
			Assert.Equal("Default", (string)prefs["mode"]);
		}

		[Fact]
		public void Last_open_page_is_stored_per_book()
		{
			Assert.Equal(204, Host.Send("PUT", Api + "/epubs/book1/lastOpenPage", "{\"idref\":\"c2\"}").Item1);
			var r = Host.Send("GET", Api + "/epubs/book1/lastOpenPage");
			Assert.Equal(200, r.Item1);
			Assert.Contains("c2", r.Text());
		}

		[Fact]
		public void Annotations_crud_and_audio_annotation_through_multipart()
		{
			var created = Host.Send("POST", Api + "/epubs/book1/annotations", Host.Multipart("{\"type\":\"note\",\"idref\":\"c1\",\"content\":\"hello\"}"), Host.MultipartType);
			Assert.Equal(200, created.Item1);
			string id = (string)JObject.Parse(created.Text())["id"];
			Assert.Equal(200, Host.Send("PUT", Api + "/epubs/book1/annotations/" + id, "{\"type\":\"note\",\"idref\":\"c1\",\"content\":\"changed\"}").Item1);
			Assert.Contains("changed", Host.Send("GET", Api + "/epubs/book1/annotations").Text());

			byte[] wav = Wav(800);
			var audio = Host.Send("POST", Api + "/epubs/book1/annotations", Host.Multipart("{\"type\":\"audio\",\"idref\":\"c1\"}", Convert.ToBase64String(wav)), Host.MultipartType);
			Assert.Equal(200, audio.Item1);
			var audioVO = JObject.Parse(audio.Text());
			var file = Host.Send("GET", "/pubdistrib/annotations/" + Uri.EscapeDataString((string)audioVO["id"]) + "/audio");
			Assert.Equal(200, file.Item1);
			Assert.True(file.Item2.Length > 2 && file.Item2[0] == 0xFF && (file.Item2[1] & 0xE0) == 0xE0, "not an MP3 frame"); // MP3, not the WAV
			Assert.True(File.Exists(Path.Combine(Host.Root, "usersdata", (string)audioVO["audioUri"])));

			Assert.Equal(204, Host.Send("DELETE", Api + "/epubs/book1/annotations/" + id).Item1);
			Assert.DoesNotContain("changed", Host.Send("GET", Api + "/epubs/book1/annotations").Text());
		}

		[Fact]
		public void Slideshows_slides_and_their_annotations()
		{
			var show = JObject.Parse(Host.Send("POST", Api + "/epubs/book1/slideshows", "{\"name\":\"Lesson\"}").Text());
			string sid = (string)show["id"];
			Assert.Equal("Lesson", (string)JObject.Parse(Host.Send("GET", Api + "/epubs/book1/slideshows/" + sid).Text())["name"]);
			var s1 = JObject.Parse(Host.Send("POST", Api + "/epubs/book1/slideshows/" + sid + "/slides", "{\"name\":\"one\",\"type\":\"page\",\"idref\":\"c1\"}").Text());
			var s2 = JObject.Parse(Host.Send("POST", Api + "/epubs/book1/slideshows/" + sid + "/slides", "{\"name\":\"two\",\"type\":\"page\",\"idref\":\"c2\"}").Text());
			Assert.Equal(204, Host.Send("PUT", Api + "/epubs/book1/slideshows/" + sid + "/slides", "{\"order\":[\"" + s2["id"] + "\",\"" + s1["id"] + "\"],\"modificationDate\":5}").Item1);
			var slides = Host.Send("GET", Api + "/epubs/book1/slideshows/" + sid + "/slides").Text();
			Assert.True(slides.IndexOf("\"two\"") < slides.IndexOf("\"one\""), slides);
			Assert.Equal(200, Host.Send("POST", Api + "/epubs/book1/slideshows/" + sid + "/slides/" + s1["id"] + "/annotations", Host.Multipart("{\"type\":\"drawing\",\"graphicData\":\"g\"}"), Host.MultipartType).Item1);
			Assert.Contains("drawing", Host.Send("GET", Api + "/epubs/book1/slideshows/" + sid + "/annotations").Text());
			// A picture chosen on disk (a rooted path) is copied into the users data and stored by its file name.
			string picture = Path.Combine(Host.Root, "slide picture.png");
			File.WriteAllText(picture, "png");
			Host.Send("POST", Api + "/epubs/book1/slideshows/" + sid + "/slides", new JObject { ["name"] = "pic", ["type"] = "image", ["filepath"] = picture }.ToString());
			Assert.Contains("\"filepath\":\"slide picture.png\"", Host.Send("GET", Api + "/epubs/book1/slideshows/" + sid + "/slides").Text());
			Assert.Equal(204, Host.Send("DELETE", Api + "/epubs/book1/slideshows/" + sid).Item1);
			Assert.DoesNotContain("Lesson", Host.Send("GET", Api + "/epubs/book1/slideshows").Text());
		}

		[Fact]
		public void Tracking_hits_are_queued_then_sent_and_one_that_cannot_be_sent_stays_queued()
		{
			Host.Server.Routes["GET /hit.xiti"] = r => Tuple.Create(r.Query.Contains("fail") ? 500 : 200, "image/gif", new byte[0]);
			IWebProxy proxy = WebRequest.DefaultWebProxy;
			WebRequest.DefaultWebProxy = new WebProxy(Host.Server.Url);
			try
			{
				var form = Application.OpenForms.OfType<GARDEVEL>().Single();
				var xiti = (XitiStatsManager)typeof(GARDEVEL).GetField("xitiStatsManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				xiti.AddStat("http://logs1412.xiti.com/hit.xiti?s=1&p=shelf");
				xiti.AddStat("http://logs1412.xiti.com/hit.xiti?s=1&p=fail");
				Assert.True(Host.WaitFor(() => Host.Server.Got("GET", "/hit.xiti").Any(r => r.Query == "?s=1&p=fail")));
				Assert.Contains(Host.Server.Got("GET", "/hit.xiti"), r => r.Query == "?s=1&p=shelf");
				Assert.Equal(new[] { "http://logs1412.xiti.com/hit.xiti?s=1&p=fail" }, Host.Db.stats.loadStats().Select(s => s.url));
			}
			finally
			{
				// The hit left queued would otherwise be retried against the outside host.
				foreach (var stat in Host.Db.stats.loadStats()) Host.Db.stats.deleteStat(stat.rowId);
				WebRequest.DefaultWebProxy = proxy;
			}
		}

		[Fact]
		public void Metadatas_are_relayed_once_then_served_from_the_database()
		{
			Host.Server.Json("GET /api/1.7/metadatas", "{\"levels\":[\"6e\"]}");
			Assert.Contains("6e", Host.Send("GET", Api + "/metadatas").Text());
			int calls = Host.Server.Got("GET", "/api/1.7/metadatas").Count();
			Assert.Contains("6e", Host.Send("GET", Api + "/metadatas").Text());
			Assert.Equal(calls, Host.Server.Got("GET", "/api/1.7/metadatas").Count());
		}

		[Fact]
		public void Unknown_calls_are_relayed_with_authorization_and_status()
		{
			Host.Server.Json("GET /api/1.7/ads", "{\"ads\":[]}");
			var r = Host.Send("GET", Api + "/ads", null, null, "Authorization", "Basic Zm9v", "Cookie", "x=1");
			Assert.Equal(200, r.Item1);
			Assert.Equal("{\"ads\":[]}", r.Text());
			var sent = Host.Server.Got("GET", "/api/1.7/ads").Last();
			Assert.Equal("Basic Zm9v", sent.Headers["Authorization"]);
			Assert.False(sent.Headers.ContainsKey("Cookie"));
			// A JSON reply whose type carries a charset is relayed as well.
			Host.Server.Routes["GET /api/1.7/ads"] = q => Tuple.Create(200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes("{\"ads\":[1]}"));
			Assert.Equal("{\"ads\":[1]}", Host.Send("GET", Api + "/ads").Text());
			Host.Server.Json("GET /api/1.7/ads", "{}", 403);
			Assert.Equal(403, Host.Send("GET", Api + "/ads").Item1);
		}

		[Fact]
		public void External_books_are_stored_on_the_book()
		{
			Assert.Equal(200, Host.Send("POST", Api + "/epubs/book1/externalBooks", "[\"ext1\"]").Item1);
			Assert.Contains("ext1", Host.Db.books.getBookExternals("book1"));
		}

		[Fact]
		public void Protocol_and_hardware_identification_answer_locally()
		{
			Assert.Equal(200, Host.Send("GET", Api + "/protocol").Item1);
			Assert.Equal(204, Host.Send("POST", Api + "/hardware-identification", "{\"id\":1}").Item1);
		}

		[Fact]
		public void Demo_mode_answers_every_call_with_the_demo_user_and_no_server()
		{
			Host.SetSetting("ModeDemo", true);
			try
			{
				int calls = Host.Server.Requests.Count;
				Assert.Equal("demo", (string)JObject.Parse(Host.Send("GET", Api + "/user").Text())["username"]);
				Assert.Equal("\"demoeditorid\"", Host.Send("GET", Api + "/editorId").Text());
				Assert.Equal(404, Host.Send("GET", Api + "/anything").Item1);
				Assert.Equal(calls, Host.Server.Requests.Count);
			}
			finally { Host.SetSetting("ModeDemo", false); }
		}

		internal static byte[] Wav(int dataBytes)
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + dataBytes); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
			w.Write(Encoding.ASCII.GetBytes("data")); w.Write(dataBytes);
			for (int i = 0; i < dataBytes; i++) w.Write((byte)(i % 7));
			return ms.ToArray();
		}
	}
}
