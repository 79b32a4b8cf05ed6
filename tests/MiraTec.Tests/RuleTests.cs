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
				Assert.EndsWith("userbook_mode_offline,userbook_number_copy_usb_limit,userbook_number_copy_usb,ean_source", columns("users_books"));
				Assert.EndsWith("annotation_widget_id,annotation_widget_type,annotation_widget_value", columns("annotations"));
				Assert.EndsWith("slide_modified_at", columns("slides"));
				Assert.Equal("p7", new SQLiteCommand("SELECT userbook_last_open_page FROM users_books WHERE book_id = 'b0'", c).ExecuteScalar());
				Assert.True(int.Parse((string)new SQLiteCommand("SELECT value FROM app WHERE key = 'version'", c).ExecuteScalar()) > 2000000);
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
	}
}
