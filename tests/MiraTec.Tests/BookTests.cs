using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MiraTec.Tests
{
	/// <summary>Book jobs: download (rights + files + events), delete, thumbnails, search, files and ranges, purge, .jdp import.</summary>
	public class BookTests
	{
		private const string Api = "/pubdistrib/api/1.7";
		private static bool book1;

		public BookTests() { Host.Login(); }

		internal static byte[] Zip(params object[] nameThenContent)
		{
			using (var zip = new ZipFile())
			{
				for (int i = 0; i + 1 < nameThenContent.Length; i += 2)
					zip.AddEntry((string)nameThenContent[i], nameThenContent[i + 1] as byte[] ?? Encoding.UTF8.GetBytes((string)nameThenContent[i + 1]));
				var ms = new MemoryStream();
				zip.Save(ms);
				return ms.ToArray();
			}
		}

		internal static byte[] Epub(string id, string chapter = "<p>Le chat noir dort.</p>")
		{
			return Zip("META-INF/container.xml", "<?xml version=\"1.0\"?><container xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>",
				"OEBPS/content.opf", "<?xml version=\"1.0\"?><package xmlns=\"http://www.idpf.org/2007/opf\" unique-identifier=\"uid\"><metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:identifier id=\"uid\">" + id + "</dc:identifier><meta property=\"fenvobex:teacherEdition\">true</meta></metadata></package>",
				"OEBPS/ch1.xhtml", chapter);
		}

		internal static byte[] SearchDb()
		{
			string path = Path.GetTempFileName();
			using (var c = new SQLiteConnection("Data Source=" + path + ";Version=3;"))
			{
				c.Open();
				new SQLiteCommand("CREATE VIRTUAL TABLE pages USING fts4(idref, content)", c).ExecuteNonQuery();
				new SQLiteCommand("INSERT INTO pages VALUES ('c1', 'Le chat noir dort sur le chapeau'), ('c2', 'Un chien court'), ('c3', 'Le chat mange')", c).ExecuteNonQuery();
			}
			SQLiteConnection.ClearAllPools();
			byte[] data = File.ReadAllBytes(path);
			File.Delete(path);
			return data;
		}

		private static void ServeBook(string id)
		{
			Host.Server.File("GET /files/" + id + "/book.epub", Epub(id));
			Host.Server.File("GET /files/" + id + "/thumbnails.zip", Zip("p1.jpg", "jpg1", "p2.jpg", "jpg2"));
			Host.Server.File("GET /files/" + id + "/search-1.db", SearchDb());
		}

		private static void Download(string id)
		{
			ServeBook(id);
			Assert.Equal(200, Host.Send("GET", Api + "/epubs/" + id + "/download", null, null, "Authorization", Host.Db.currentUserAuthorizationHeader).Item1);
			Assert.True(Host.WaitFor(() => Host.Js.Contains("\"type\":\"DOWNLOAD_SUCCESS\",\"detail\":{\"bookId\":\"" + id + "\"")), Host.Js);
		}

		internal static void EnsureBook1()
		{
			if (!book1) Download("book1");
			book1 = true;
		}

		[Fact]
		public void Download_takes_a_right_fetches_epub_thumbnails_and_index_then_delete_frees_it()
		{
			Download("book2");
			var counter = Host.Server.Got("PUT", "/api/1.7/user/books/download-counter").Last(r => r.Body.Contains("book2"));
			Assert.Equal(1, (int)JObject.Parse(counter.Body)["counter"]);
			Assert.Equal(Host.Db.currentUserAuthorizationHeader, counter.Headers["Authorization"]);
			Assert.Contains("\"type\":\"DOWNLOAD_PROGRESS\",\"detail\":{\"bookId\":\"book2\",\"progress\":70", Host.Js);
			Assert.Contains("\"teacherEdition\":true", Host.Js);
			string folder = Path.Combine(Host.Root, "epubs", "book2");
			Assert.True(File.Exists(Path.Combine(folder, "epub", "OEBPS", "ch1.xhtml")));
			Assert.True(File.Exists(Path.Combine(folder, "search-1.db")));
			Assert.True(Host.Db.currentUser.getBook("book2").userbook_is_associated);

			Assert.Equal(200, Host.Send("DELETE", Api + "/epubs/book2/download", null, null, "Authorization", Host.Db.currentUserAuthorizationHeader).Item1);
			Assert.True(Host.WaitFor(() => !Directory.Exists(Path.Combine(folder, "epub")) && Host.Server.Got("PUT", "/api/1.7/user/books/download-counter").Any(r => r.Body.Contains("-1"))));
		}

		[Fact]
		public void A_resumed_download_answered_whole_by_the_server_restarts_the_file()
		{
			byte[] data = Encoding.UTF8.GetBytes("0123456789");
			Host.Server.File("GET /files/whole.bin", data);
			string path = Path.Combine(Host.Root, "whole.bin");
			File.WriteAllText(path, "012"); // left by an earlier attempt that broke off
			var done = new System.Threading.ManualResetEvent(false);
			var downloader = new MiraTec.Download.FileDownloader(Host.Server.Url + "/files/whole.bin", path);
			downloader.DownloadCompleteEventHandler += (s, e) => done.Set();
			downloader.DownloadFile();
			Assert.True(done.WaitOne(10000));
			Assert.False(downloader.error);
			Assert.Equal(data, File.ReadAllBytes(path));
		}

		[Fact]
		public void A_jdp_package_that_cannot_be_extracted_falls_back_to_the_epub_download()
		{
			Host.Server.File("GET /files/jdpbad/book.jdp", Encoding.UTF8.GetBytes("not a zip"));
			Host.Db.currentUser.books.Add(new MiraTec.Model.VO.BookVO { id = "jdpbad", title = "Bad package", url_download = Host.Server.Url + "/files/jdpbad/book.epub",
				url_prefix = "/epubs/jdpbad/epub", url_cover = "/epubs/jdpbad/cover.jpg", url_local_cache = Host.Server.Url + "/files/jdpbad/book.jdp" });
			Download("jdpbad");
			Assert.True(File.Exists(Path.Combine(Host.Root, "epubs", "jdpbad", "epub", "OEBPS", "ch1.xhtml")));
		}

		[Fact]
		public void Thumbnails_list_the_extracted_images()
		{
			EnsureBook1();
			var r = Host.Send("GET", Api + "/epubs/book1/thumbnails");
			Assert.Equal(200, r.Item1);
			Assert.Equal("/epubs/book1/thumbnails/p2.jpg", (string)JObject.Parse(r.Text())["thumbnails"]["2"]);
			Assert.Equal("jpg2", Host.Send("GET", "/epubs/book1/thumbnails/p2.jpg").Text());
		}

		[Fact]
		public void Search_checks_the_index_completes_words_and_finds_snippets()
		{
			EnsureBook1();
			Assert.Equal("true", (string)JObject.Parse(Host.Send("GET", Api + "/epubs/book1/search/check.json").Text())["exist"]);
			Assert.Equal("false", (string)JObject.Parse(Host.Send("GET", Api + "/epubs/nobook/search/check.json").Text())["exist"]);
			var words = JArray.Parse(Host.Send("GET", Api + "/epubs/book1/search/autocomplete.json?q=ch&limit=5").Text()).Select(t => (string)t).ToList();
			Assert.Equal(new[] { "chat", "chapeau", "chien" }, words);
			var snippet = JObject.Parse(Host.Send("GET", Api + "/epubs/book1/search/snippet.json?q=le%20chat&limit=1").Text());
			Assert.Equal(2, (int)snippet["total"]);
			Assert.Single(snippet["results"]);
			Assert.Equal("book1", (string)snippet["results"][0]["epubId"]);
			Assert.Contains("<b>chat</b>", (string)snippet["results"][0]["snippet"]);
			// The same query in another book searches that book's index; a book without one finds nothing.
			Directory.CreateDirectory(Path.Combine(Host.Root, "epubs", "book3"));
			File.WriteAllBytes(Path.Combine(Host.Root, "epubs", "book3", "search-1.db"), SearchDb());
			snippet = JObject.Parse(Host.Send("GET", Api + "/epubs/book3/search/snippet.json?q=le%20chat&limit=1").Text());
			Assert.Equal(2, (int)snippet["total"]);
			Assert.Equal("book3", (string)snippet["results"][0]["epubId"]);
			var none = Host.Send("GET", Api + "/epubs/nobook/search/snippet.json?q=le%20chat");
			Assert.Equal(200, none.Item1);
			Assert.Empty(JObject.Parse(none.Text())["results"]);
			Assert.Equal("1", (string)JObject.Parse(Host.Send("GET", Api + "/epubs/book1/search/snippet.json?q=zebre").Text())["error_code"]);
		}

		[Fact]
		public void Epub_usersdata_and_app_files_are_served_whole_or_by_range()
		{
			EnsureBook1();
			Assert.Equal("<p>Le chat noir dort.</p>", Host.Send("GET", "/epubs/book1/epub/OEBPS/ch1.xhtml#frag").Text());
			var range = Host.Send("GET", "/epubs/book1/epub/OEBPS/ch1.xhtml", null, null, "Range", "bytes=3-5");
			Assert.Equal(206, range.Item1);
			Assert.Equal("Le ", range.Text());
			Assert.Equal("bytes 3-5/25", range.Item3.Content.Headers.GetValues("Content-Range").Single());
			Assert.Equal("dort.</p>", Host.Send("GET", "/epubs/book1/epub/OEBPS/ch1.xhtml", null, null, "Range", "bytes=16-").Text());
			var past = Host.Send("GET", "/epubs/book1/epub/OEBPS/ch1.xhtml", null, null, "Range", "bytes=0-199");
			Assert.Equal("<p>Le chat noir dort.</p>", past.Text());
			Assert.Equal("bytes 0-24/25", past.Item3.Content.Headers.GetValues("Content-Range").Single());
			Assert.Equal(404, Host.Send("GET", "/epubs/book1/../../../etc/passwd").Item1);
			// A "?" inside the query and a file name with a space (percent-encoded in the URL) still find the file.
			Assert.Equal("<p>Le chat noir dort.</p>", Host.Send("GET", "/epubs/book1/epub/OEBPS/ch1.xhtml?q=a?b").Text());
			File.WriteAllText(Path.Combine(Host.Root, "epubs", "book1", "epub", "OEBPS", "ch 2.xhtml"), "<p>Deux</p>");
			Assert.Equal("<p>Deux</p>", Host.Send("GET", "/epubs/book1/epub/OEBPS/ch%202.xhtml").Text());

			Directory.CreateDirectory(Path.Combine(Host.Root, "usersdata", "img"));
			File.WriteAllText(Path.Combine(Host.Root, "usersdata", "img", "a b.txt"), "0123456789");
			Assert.Equal("0123456789", Host.Send("GET", "/usersdata/img/a%20b.txt").Text());
			Assert.Equal("234", Host.Send("GET", "/usersdata/img/a%20b.txt", null, null, "Range", "bytes=2-4").Text());
			Assert.Equal(404, Host.Send("GET", "/app/index.html").Item1);
		}

		[Fact]
		public void Purge_lists_expired_downloaded_books_and_deletes_their_files()
		{
			var old = Host.Db.currentUser.getBook("old");
			Directory.CreateDirectory(Path.Combine(Host.Root, "epubs", "old", "epub"));
			Host.Db.books.setBookDownloaded(old);
			Assert.Equal(new[] { "old" }, JArray.Parse(Host.Send("GET", Api + "/epubs/purge").Text()).Select(t => (string)t));
			Assert.Equal(204, Host.Send("POST", Api + "/epubs/purge", "[\"old\"]").Item1);
			Assert.True(Host.WaitFor(() => !Directory.Exists(Path.Combine(Host.Root, "epubs", "old", "epub"))));
		}

		[Fact]
		public void Import_queue_imports_each_jdp_file_one_after_another()
		{
			string folder = Path.Combine(Host.Root, "import");
			Directory.CreateDirectory(folder);
			foreach (var id in new[] { "jdp1", "jdp2" })
				File.WriteAllBytes(Path.Combine(folder, id + ".jdp"), Zip("package.json", "{\"id\":\"" + id + "\",\"updated_at\":\"2020\",\"epub\":\"b.epub\"}", "b.epub", Epub(id), "readme.txt", "extra file"));
			var list = JArray.Parse(Host.Send("GET", Api + "/import").Text());
			Assert.Equal(2, list.Count);
			Assert.True(Host.WaitFor(() => Host.Js.Contains("\"filename\":\"jdp2.jdp\"") && Host.Js.Contains("\"filename\":\"jdp1.jdp\"")), Host.Js);
			Assert.Empty(Directory.GetFiles(folder));
			Assert.True(File.Exists(Path.Combine(Host.Root, "epubs", "jdp2", "epub", "OEBPS", "ch1.xhtml")));
			// The imported row has no public flag; it loads as not public.
			Assert.False(Host.Db.books.loadBook("jdp2").@public);
			Assert.Equal("[]", Host.Send("GET", Api + "/import").Text());

			// A package whose epub cannot be extracted is not imported, and stays in the folder.
			var log = new StringWriter();
			var logged = TextWriter.Synchronized(log);
			var listener = new System.Diagnostics.TextWriterTraceListener(logged);
			System.Diagnostics.Trace.Listeners.Add(listener);
			string bad = Path.Combine(folder, "bad.jdp");
			File.WriteAllBytes(bad, Zip("package.json", "{\"id\":\"jdpbad2\",\"updated_at\":\"2020\",\"epub\":\"b.epub\"}", "b.epub", "not a zip"));
			Host.Send("GET", Api + "/import");
			Assert.True(Host.WaitFor(() => { lock (logged) return log.ToString().Contains("Error extracting epub"); }));
			System.Diagnostics.Trace.Listeners.Remove(listener);
			Assert.True(File.Exists(bad));
			Assert.Null(Host.Db.books.loadBook("jdpbad2"));
			File.Delete(bad);
		}
	}
}
