using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MiraTec.Tests
{
	/// <summary>The rules the jobs rest on: migrations, content decryption, rights refusal, synchro merge.</summary>
	public class RuleTests
	{
		private const string Api = "/pubdistrib/api/1.7";

		public RuleTests() { Host.Login(); }

		[Fact]
		public void Older_database_is_migrated_keeping_its_rows()
		{
			string folder = Path.Combine(Host.Root, "old-db");
			Directory.CreateDirectory(folder);
			using (var c = new SQLiteConnection("Data Source=" + Path.Combine(folder, "shelf.db") + ";Version=3;"))
			{
				c.Open();
				new SQLiteCommand(@"CREATE TABLE app (key TEXT PRIMARY KEY ON CONFLICT REPLACE, value TEXT); INSERT INTO app VALUES ('version','2000000');
					CREATE TABLE books (book_id TEXT PRIMARY KEY ON CONFLICT IGNORE,book_title TEXT,book_public INTEGER,book_teacher_edition INTEGER,book_update_date TEXT,book_download_date TEXT,book_last_local_index_date TEXT,book_last_local_cover_date TEXT,book_url_download TEXT,book_url_prefix TEXT,book_url_cover TEXT);
					INSERT INTO books (book_id, book_title) VALUES ('b0', 'Old book');
					CREATE TABLE users_books (user_username TEXT NOT NULL,book_id TEXT NOT NULL,userbook_expiration_date TEXT,userbook_url_local_cache TEXT,userbook_last_open_date TEXT,userbook_last_open_page TEXT,userbook_number_downloads_limit INTEGER,userbook_number_downloads INTEGER DEFAULT 0,userbook_is_associated INTEGER DEFAULT 0,userbook_last_user_data_date TEXT, UNIQUE (user_username,book_id) ON CONFLICT IGNORE);
					INSERT INTO users_books (user_username, book_id, userbook_last_open_page) VALUES ('bob', 'b0', 'p7');
					CREATE TABLE annotations (annotation_id TEXT PRIMARY KEY ON CONFLICT REPLACE, annotation_distant_id TEXT,annotation_deleted INTEGER DEFAULT 0,annotation_slide_id TEXT, annotation_origin TEXT, annotation_spine_item_index INTEGER, annotation_idref TEXT, annotation_cfi TEXT, annotation_content TEXT, annotated_text TEXT, annotation_type TEXT NOT NULL, annotation_color TEXT, annotation_modified_at INTERGER,annotation_position_x INTERGER,annotation_position_y INTERGER,annotation_graphic_data TEXT, annotation_filename TEXT,user_username TEXT NOT NULL, book_id TEXT NOT NULL);
					CREATE TABLE slides (slide_id TEXT NOT NULL PRIMARY KEY ON CONFLICT IGNORE,slide_distant_id TEXT,slide_deleted INTEGER DEFAULT 0,slide_name TEXT,slide_type TEXT,slide_subtype TEXT,slide_article_type TEXT,slide_idref TEXT,slide_url TEXT,slide_filename TEXT,slide_order INTEGER DEFAULT 0,slideshow_id TEXT NOT NULL,user_username TEXT NOT NULL,book_id TEXT NOT NULL);", c).ExecuteNonQuery();
			}
			var db = new DatabaseHelper(folder);
			Assert.Equal(2000000, db.previousVersion);
			using (var c = new SQLiteConnection(db.connectionString))
			{
				c.Open();
				Func<string, string> columns = t =>
				{
					var names = new System.Collections.Generic.List<string>();
					using (var r = new SQLiteCommand("PRAGMA table_info(" + t + ")", c).ExecuteReader()) while (r.Read()) names.Add((string)r["name"]);
					return string.Join(",", names);
				};
				Assert.EndsWith("book_size,book_externals", columns("books"));
				// The same column order as a fresh database, so positional copies between the two stay aligned.
				Assert.EndsWith("userbook_number_copy_usb_limit,userbook_number_copy_usb,userbook_mode_offline,ean_source", columns("users_books"));
				Assert.EndsWith("annotation_widget_id,annotation_widget_type,annotation_widget_value", columns("annotations"));
				Assert.EndsWith("slide_modified_at", columns("slides"));
				Assert.Equal("p7", new SQLiteCommand("SELECT userbook_last_open_page FROM users_books WHERE book_id = 'b0'", c).ExecuteScalar());
				Assert.True(int.Parse((string)new SQLiteCommand("SELECT value FROM app WHERE key = 'version'", c).ExecuteScalar()) > 2000000);
			}
		}

		[Fact]
		public void Copy_to_a_drive_skips_user_files_already_removed_and_copies_the_others()
		{
			string drive = Path.Combine(Host.Root, "drive-to");
			Directory.CreateDirectory(drive);
			new DatabaseHelper(drive).Close();
			string usersdata = Path.Combine(Host.Root, "usersdata");
			string wav = Convert.ToBase64String(JobTests.Wav(800));
			var goneAudio = JObject.Parse(Host.Db.annotations.SaveAudioAnnotation("{\"type\":\"audio\",\"idref\":\"c1\"}", wav, "alice", "drivebook", null));
			var keptAudio = JObject.Parse(Host.Db.annotations.SaveAudioAnnotation("{\"type\":\"audio\",\"idref\":\"c2\"}", wav, "alice", "drivebook", null));
			File.Delete(Path.Combine(usersdata, (string)goneAudio["audioUri"]));
			string sid = (string)JObject.Parse(Host.Db.slideshows.SaveSlideShow("{\"name\":\"Drive\"}", "alice", "drivebook"))["id"];
			string picture = Path.Combine(Host.Root, "drive picture.png");
			File.WriteAllText(picture, "png");
			var goneSlide = JObject.Parse(Host.Db.slides.SaveSlide(new JObject { ["name"] = "gone", ["type"] = "image", ["filepath"] = picture }.ToString(), sid, "alice", "drivebook"));
			var keptSlide = JObject.Parse(Host.Db.slides.SaveSlide(new JObject { ["name"] = "kept", ["type"] = "image", ["filepath"] = picture }.ToString(), sid, "alice", "drivebook"));
			File.Delete(Path.Combine(usersdata, (string)goneSlide["filepath"]));

			Host.Db.CopyToDB(drive, "alice", "drivebook", DatabaseHelper.CopyUserData.FromDBToOther);
			Assert.True(File.Exists(Path.Combine(drive, "usersdata", (string)keptAudio["audioUri"])));
			Assert.True(File.Exists(Path.Combine(drive, "usersdata", (string)keptSlide["filepath"])));
		}

		[Fact]
		public void Copy_from_a_drive_without_the_book_keeps_the_local_reading_position()
		{
			string drive = Path.Combine(Host.Root, "drive-from");
			Directory.CreateDirectory(drive);
			new DatabaseHelper(drive).Close();
			Assert.Equal(204, Host.Send("PUT", Api + "/epubs/book2/lastOpenPage", "{\"idref\":\"c7\"}").Item1);
			Host.Db.CopyToDB(drive, "alice", "book2", DatabaseHelper.CopyUserData.FromOtherToDB);
			Assert.Contains("c7", Host.Send("GET", Api + "/epubs/book2/lastOpenPage").Text());
		}

		[Fact]
		public void New_audio_file_names_are_numbered_past_the_highest_stored_number()
		{
			using (var c = new SQLiteConnection(Host.Db.connectionString))
			{
				c.Open();
				new SQLiteCommand("INSERT INTO annotations (annotation_id, annotation_type, annotation_filename, user_username, book_id) VALUES ('n9', 'audio', '9.mp3', 'carol', 'nb'), ('n10', 'audio', '10.mp3', 'carol', 'nb')", c).ExecuteNonQuery();
				try
				{
					Assert.True(int.Parse(Host.Db.annotations.GetNewAudioFilename(Host.Root).Replace(".mp3", "")) > 10);
				}
				finally { new SQLiteCommand("DELETE FROM annotations WHERE user_username = 'carol'", c).ExecuteNonQuery(); }
			}
		}

		[Fact]
		public void Book_files_are_decrypted_or_deobfuscated_only_as_encryption_xml_lists_them()
		{
			string epub = Path.Combine(Host.Root, "epubs", "crypt", "epub");
			Directory.CreateDirectory(Path.Combine(epub, "OEBPS"));
			File.WriteAllBytes(Path.Combine(epub, "x.zip"), BookTests.Epub("urn:crypt"));
			using (var zip = Ionic.Zip.ZipFile.Read(Path.Combine(epub, "x.zip"))) zip.ExtractAll(epub);
			File.Delete(Path.Combine(epub, "x.zip"));
			File.WriteAllText(Path.Combine(epub, "META-INF", "encryption.xml"), "<encryption xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\" xmlns:enc=\"http://www.w3.org/2001/04/xmlenc#\">" +
				"<enc:EncryptedData><enc:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes128-cbc\"/><enc:CipherData><enc:CipherReference URI=\"OEBPS/secret.xhtml\"/></enc:CipherData></enc:EncryptedData>" +
				"<enc:EncryptedData><enc:EncryptionMethod Algorithm=\"urn:obfuscation\"/><enc:CipherData><enc:CipherReference URI=\"OEBPS/video.bin\"/></enc:CipherData></enc:EncryptedData></encryption>");
			string fileKey = Crypto.computeKeyForFile("urn:crypt");
			string password = Crypto.computeHashForKey(fileKey);
			using (var aes = Aes.Create())
			using (var enc = aes.CreateEncryptor(Encoding.UTF8.GetBytes(password), Encoding.UTF8.GetBytes(password.Substring(0, 16))))
			{
				byte[] plain = Encoding.UTF8.GetBytes("<p>secret text</p>");
				File.WriteAllBytes(Path.Combine(epub, "OEBPS", "secret.xhtml"), enc.TransformFinalBlock(plain, 0, plain.Length));
			}
			byte[] key = Encoding.UTF8.GetBytes(fileKey);
			byte[] video = Encoding.ASCII.GetBytes("0123456789abcdefghij");
			File.WriteAllBytes(Path.Combine(epub, "OEBPS", "video.bin"), video.Select((b, i) => (byte)(b + key[i % key.Length])).ToArray());

			Assert.Equal("<p>Le chat noir dort.</p>", Host.Send("GET", "/epubs/crypt/epub/OEBPS/ch1.xhtml").Text());
			Assert.Equal("<p>secret text</p>", Host.Send("GET", "/epubs/crypt/epub/OEBPS/secret.xhtml").Text());
			Assert.Equal("456789", Host.Send("GET", "/epubs/crypt/epub/OEBPS/video.bin", null, null, "Range", "bytes=4-9").Text());
			// A range read takes the key and the obfuscation of its own book, not of the book read before.
			BookTests.EnsureBook1();
			Assert.Equal("Le ", Host.Send("GET", "/epubs/book1/epub/OEBPS/ch1.xhtml", null, null, "Range", "bytes=3-5").Text());
			Assert.Equal("456789", Host.Send("GET", "/epubs/crypt/epub/OEBPS/video.bin", null, null, "Range", "bytes=4-9").Text());
		}

		[Fact]
		public void Refused_download_right_reports_limited_and_downloads_nothing()
		{
			Assert.Equal(200, Host.Send("PUT", Api + "/epubs/old/download", null, null, "Authorization", Host.Db.currentUserAuthorizationHeader).Item1);
			Assert.True(Host.WaitFor(() => Host.Js.Contains("\"type\":\"DOWNLOAD_FAILED\",\"detail\":{\"bookId\":\"old\",\"progress\":null,\"error\":\"Limited\"")), Host.Js);
			Assert.Empty(Host.Server.Got("GET", "/files/old/book.epub"));
			Assert.False(Host.Db.currentUser.getBook("old").userbook_is_associated);
		}

		[Fact]
		public void Synchro_uploads_local_changes_and_downloads_server_changes()
		{
			var server = Host.Server;
			server.Json("GET /api/1.7/epubs/book3/deep-updated-at", "\"99\"");
			server.Json("GET /api/1.7/epubs/book3/slideshows", "{\"slideshows\":[]}");
			server.Json("POST /api/1.7/epubs/book3/annotations", "{\"id\":\"srv1\"}");
			server.Json("PUT /api/1.7/epubs/book3/annotations/srv1", "{}");
			server.Json("GET /api/1.7/epubs/book3/annotations", "{\"annotations\":[{\"id\":\"d1\",\"type\":\"note\",\"idref\":\"c9\",\"content\":\"from server\",\"modificationDate\":10}]}");
			Host.Send("POST", Api + "/epubs/book3/annotations", Host.Multipart("{\"type\":\"note\",\"idref\":\"c1\",\"content\":\"mine\",\"modificationDate\":50}"), Host.MultipartType);

			Func<int> done = () => Regex.Matches(Host.Js, "SYNCHRO_SUCCESS").Count;
			int before = done();
			Assert.Equal("true", Host.Send("GET", Api + "/epubs/book3/synchro").Text());
			Assert.True(Host.WaitFor(() => done() == before + 1), Host.Js);
			Assert.Contains("\"mine\"", server.Got("POST", "/api/1.7/epubs/book3/annotations").Single().Body);
			var local = Host.Db.annotations.loadAnnotationsVO("alice", "book3", null, true).annotations;
			Assert.Equal("srv1", local.Single(a => a.content == "mine").distantId);
			Assert.Equal("d1", local.Single(a => a.content == "from server").distantId);

			server.Json("GET /api/1.7/epubs/book3/annotations", "{\"annotations\":[{\"id\":\"d1\",\"type\":\"note\",\"content\":\"server edit\",\"modificationDate\":20},{\"id\":\"srv1\",\"type\":\"note\",\"content\":\"stale\",\"modificationDate\":1}]}");
			Assert.Equal("true", Host.Send("GET", Api + "/epubs/book3/synchro").Text());
			Assert.True(Host.WaitFor(() => done() == before + 2), Host.Js);
			Assert.Contains("\"mine\"", server.Got("PUT", "/api/1.7/epubs/book3/annotations/srv1").Single().Body);
			local = Host.Db.annotations.loadAnnotationsVO("alice", "book3", null, true).annotations;
			Assert.Equal(new[] { "mine", "server edit" }, local.Select(a => a.content).OrderBy(x => x));
		}

		[Fact]
		public void Synchro_downloads_the_audio_that_a_server_update_adds_to_a_local_note()
		{
			var server = Host.Server;
			server.Json("GET /api/1.7/epubs/book4/deep-updated-at", "\"99\"");
			server.Json("GET /api/1.7/epubs/book4/slideshows", "{\"slideshows\":[]}");
			server.Json("POST /api/1.7/epubs/book4/annotations", "{\"id\":\"srv4\"}");
			server.Json("GET /api/1.7/epubs/book4/annotations", "{\"annotations\":[]}");
			Host.Send("POST", Api + "/epubs/book4/annotations", Host.Multipart("{\"type\":\"note\",\"idref\":\"c1\",\"content\":\"to record\",\"modificationDate\":50}"), Host.MultipartType);
			Func<int> done = () => Regex.Matches(Host.Js, "SYNCHRO_SUCCESS").Count;
			Func<int> ended = () => Regex.Matches(Host.Js, "SYNCHRO_(SUCCESS|ERROR)").Count;
			int before = done(), endedBefore = ended();
			Assert.Equal("true", Host.Send("GET", Api + "/epubs/book4/synchro").Text());
			Assert.True(Host.WaitFor(() => ended() == endedBefore + 1), Host.Js);
			Assert.Equal(before + 1, done());

			// The server copy now carries audio; the local copy has none.
			byte[] mp3 = { 0xFF, 0xFB, 1, 2 };
			server.File("GET /files/voice4.mp3", mp3);
			server.Json("GET /api/1.7/epubs/book4/annotations", "{\"annotations\":[{\"id\":\"srv4\",\"type\":\"audio\",\"idref\":\"c1\",\"audioUri\":\"/files/voice4.mp3\",\"modificationDate\":99999999999999}]}");
			Assert.Equal("true", Host.Send("GET", Api + "/epubs/book4/synchro").Text());
			Assert.True(Host.WaitFor(() => ended() == endedBefore + 2), Host.Js);
			Assert.Equal(before + 2, done());
			var audio = Host.Db.annotations.loadAnnotationsVO("alice", "book4", null, true).annotations.Single();
			Assert.Equal(mp3, File.ReadAllBytes(Path.Combine(Host.Root, "usersdata", audio.audioUri)));
		}

		[Fact]
		public void Synchro_leaves_a_locally_deleted_slide_out_of_the_slide_order()
		{
			var server = Host.Server;
			string sid = (string)JObject.Parse(Host.Send("POST", Api + "/epubs/book6/slideshows", "{\"name\":\"Deck\"}").Text())["id"];
			Host.Send("POST", Api + "/epubs/book6/slideshows/" + sid + "/slides", "{\"name\":\"A\",\"type\":\"page\",\"idref\":\"c1\"}");
			string b = (string)JObject.Parse(Host.Send("POST", Api + "/epubs/book6/slideshows/" + sid + "/slides", "{\"name\":\"B\",\"type\":\"page\",\"idref\":\"c2\"}").Text())["id"];
			// Synchronised before: the slideshow and its slides carry their server ids and dates.
			using (var c = new SQLiteConnection(Host.Db.connectionString))
			{
				c.Open();
				var cmd = new SQLiteCommand("UPDATE slideshows SET slideshow_distant_id = 'ss6' WHERE slideshow_id = @sid; UPDATE slides SET slide_distant_id = 'sl' || slide_name, slide_modified_at = 1 WHERE slideshow_id = @sid", c);
				cmd.Parameters.AddWithValue("@sid", sid);
				cmd.ExecuteNonQuery();
			}
			Assert.Equal(204, Host.Send("DELETE", Api + "/epubs/book6/slideshows/" + sid + "/slides/" + b).Item1);
			server.Json("GET /api/1.7/epubs/book6/deep-updated-at", "\"99\"");
			server.Json("GET /api/1.7/epubs/book6/annotations", "{\"annotations\":[]}");
			server.Json("GET /api/1.7/epubs/book6/slideshows", "{\"slideshows\":[{\"id\":\"ss6\",\"name\":\"Deck\",\"modificationDate\":1}]}");
			server.Json("GET /api/1.7/epubs/book6/slideshows/ss6/slides", "{\"slides\":[{\"id\":\"slA\",\"name\":\"A\",\"type\":\"page\",\"idref\":\"c1\",\"modificationDate\":1},{\"id\":\"slB\",\"name\":\"B\",\"type\":\"page\",\"idref\":\"c2\",\"modificationDate\":1}]}");
			server.Json("GET /api/1.7/epubs/book6/slideshows/ss6/annotations", "{\"slides\":[]}");
			server.Json("PUT /api/1.7/epubs/book6/slideshows/ss6", "{}");
			server.Json("DELETE /api/1.7/epubs/book6/slideshows/ss6/slides/slB", "{}");
			server.Json("PUT /api/1.7/epubs/book6/slideshows/ss6/slides", "{}");

			Func<int> done = () => Regex.Matches(Host.Js, "SYNCHRO_SUCCESS").Count;
			Func<int> ended = () => Regex.Matches(Host.Js, "SYNCHRO_(SUCCESS|ERROR)").Count;
			int before = done(), endedBefore = ended();
			Assert.Equal("true", Host.Send("GET", Api + "/epubs/book6/synchro").Text());
			Assert.True(Host.WaitFor(() => ended() == endedBefore + 1), Host.Js);
			Assert.Equal(before + 1, done());
			Assert.Single(server.Got("DELETE", "/api/1.7/epubs/book6/slideshows/ss6/slides/slB"));
			var order = JObject.Parse(server.Got("PUT", "/api/1.7/epubs/book6/slideshows/ss6/slides").Single().Body)["order"];
			Assert.Equal(new[] { "slA" }, order.Select(x => (string)x));
		}
	}
}
