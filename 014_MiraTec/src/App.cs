/*
 * Keeps application-wide settings as text rows in the SQLite key/value table "app". The key is a
 * primary key with ON CONFLICT REPLACE, so each plain INSERT made by WriteValue either inserts the
 * key or overwrites its value. The four string properties read their row lazily and cache it in a
 * field, and their setters update the cache and write through at once. GetPreviousAndUpdateVersion
 * stores the running product version and returns the one stored before. CopyToDB copies every row
 * into another table over a connection the caller owns.
 */
using System;
using System.Data.SQLite;

using MiraTec.Model.VO;
using Newtonsoft.Json;

namespace MiraTec {
	namespace Model {
		public class App {
			private const string TABLE_APP = "app";
			private const string COLUMN_KEY = "key";
			private const string COLUMN_VALUE = "value";

			private const string KEY_EDITORID = "editorId";
			private const string KEY_METADATAS = "metadatas";
			private const string KEY_USBID = "usbId";
			private const string KEY_USBUSERNAME = "usbUsername";
			private const string KEY_VERSION = "version";

			private string editorId;
			private string metadatas;
			private string usbId;
			private string usbUsername;

			private DatabaseHelper dbHelper;

			public App( DatabaseHelper databaseHelper )
			{
				dbHelper = databaseHelper;
				CreateSchema();
			}

			private void CreateSchema()
			{
				string query =
					@"CREATE TABLE IF NOT EXISTS " + TABLE_APP + @" (" +
					@" " + COLUMN_KEY + @" TEXT PRIMARY KEY ON CONFLICT REPLACE, " +
					@" " + COLUMN_VALUE + @" TEXT)";

				dbHelper.ExecuteNonQuery( query );
			}

			/// <summary>
			/// Opens its own connection for each call and returns the first row's value. Because
			/// key is the primary key there is at most one row. Returns null when the key is
			/// absent, and "as string" also yields null for a NULL value.
			/// </summary>
			private string ReadValue(string key) {
				string query = @"SELECT " + COLUMN_VALUE + 
						@" FROM " + TABLE_APP +
						@" WHERE " + COLUMN_KEY + @" = @key";

				using( SQLiteConnection connection = new SQLiteConnection( dbHelper.connectionString ) )
				{
					connection.Open();
					using( SQLiteCommand command = new SQLiteCommand( query, connection ) )
					{
						command.Parameters.AddWithValue( "@key", key );
						using( SQLiteDataReader reader = command.ExecuteReader() )
						{
							while( reader.Read() )
							{
								return reader[COLUMN_VALUE] as string;
							}
						}
					}
				}
				return null;
			}
			
			private void WriteValue(string key, string value) {
				String query = @"INSERT INTO " + TABLE_APP + " VALUES (@key,@value)";

				using( SQLiteConnection connection = new SQLiteConnection( dbHelper.connectionString ) )
				{
					connection.Open();
					using( SQLiteCommand command = new SQLiteCommand( query, connection ) )
					{
						command.Parameters.AddWithValue( "@key", key );
						command.Parameters.AddWithValue( "@value", value );
						command.ExecuteNonQuery();
					}
				}
			}

			/// <summary>
			/// Only a non-null cache skips the query, so a key with no stored value is read again
			/// from the database on every get.
			/// </summary>
			public string EditorId {
				get {
					if (editorId == null) {
						editorId = ReadValue(KEY_EDITORID);
					}
					return editorId;
				}
				set {
					editorId = value;
					WriteValue(KEY_EDITORID, value);
				}
			}

			public string Metadatas {
				get {
					if (metadatas == null) {
						metadatas = ReadValue(KEY_METADATAS);
					}
					return metadatas;
				}
				set {
					metadatas = value;
					WriteValue(KEY_METADATAS, value);
				}
			}

			public string USBId {
				get {
					if (usbId == null) {
						usbId = ReadValue(KEY_USBID);
					}
					return usbId;
				}
				set {
					usbId = value;
					WriteValue(KEY_USBID, value);
				}
			}

			public string USBUsername {
				get {
					if (usbUsername == null) {
						usbUsername = ReadValue(KEY_USBUSERNAME);
					}
					return usbUsername;
				}
				set {
					usbUsername = value;
					WriteValue(KEY_USBUSERNAME, value);
				}
			}

			/// <summary>
			/// The old value is read before the new one is written, so the result is the version
			/// stored by the previous call. ProductVersion needs at least three numeric
			/// dot-separated parts: "2.1.4" becomes 2*1000000 + 1*1000 + 4 = 2001004.
			/// </summary>
			public int GetPreviousAndUpdateVersion() {
				string value = ReadValue(KEY_VERSION);
				
				string[] elements = System.Windows.Forms.Application.ProductVersion.Split('.');
				int newValue = 1000000*int.Parse(elements[0]) + 1000*int.Parse(elements[1]) + int.Parse(elements[2]);
				
				WriteValue(KEY_VERSION, newValue.ToString());
				
				// A missing or empty stored value gives 0.
				if (value != null && value != "")
					return int.Parse(value);
				return 0;
			}

			public void CopyToDB( SQLiteConnection connection, String dbNamePrefix, String username, String bookId )
			{
				string query = @"INSERT INTO " + dbNamePrefix + "app " +
					@"SELECT * FROM " + TABLE_APP;

				using( SQLiteCommand command = new SQLiteCommand( query, connection ) )
				{
					command.ExecuteNonQuery();
				}
			}
		}
	}
}
