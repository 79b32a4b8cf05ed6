/*
 * Stores preferences as key/value rows, where each value is the JSON text of one property, and
 * moves them in and out as one JSON object. savePreference splits an object into its top-level
 * properties and writes each as a row. loadPreferences joins all rows back into one object, and
 * loadPreference returns the raw JSON of a single key. The key column replaces on conflict, so
 * every write overwrites. updateMode writes the "mode" row from application settings, and CopyToDB
 * copies rows to another table.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SQLite;

using System.Collections;
using System.Collections.Generic;
using MiraTec.Model.VO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiraTec {
	namespace Model {
		public class Preferences {
			private const string TABLE_PREFERENCES = "preferences";
			private const string COLUMN_KEY = "key";
			private const string COLUMN_VALUE = "value";

			private DatabaseHelper dbHelper;

			public Preferences( DatabaseHelper databaseHelper )
			{
				dbHelper = databaseHelper;
				CreateSchema();
			}

			private void CreateSchema()
			{
				string query =
					@"CREATE TABLE IF NOT EXISTS " + TABLE_PREFERENCES + @" (" +
					@" " + COLUMN_KEY + @" TEXT PRIMARY KEY ON CONFLICT REPLACE, " +
					@" " + COLUMN_VALUE + @" TEXT)";

				dbHelper.ExecuteNonQuery( query );
			}

			public string loadPreference( string key )
			{
				string query = @"SELECT " + COLUMN_VALUE + 
					@" FROM " + TABLE_PREFERENCES +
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
								object o = reader.GetValue( 0 );
								if( o != DBNull.Value && o != null )
								{
									return reader.GetString( 0 );
								}
							}
						}
					}
				}
				return null;
			}

			/// <summary>
			/// Builds the object by string concatenation. Rows (theme, "dark" with its quotes) and
			/// (size, 12) give {"theme":"dark","size":12}, and an empty table gives {}. Keys are
			/// wrapped in quotes as stored, and values are inserted as raw JSON.
			/// </summary>
			public string loadPreferences()
			{
				string json = "{";

				string query = @"SELECT * FROM " + TABLE_PREFERENCES;
				using( SQLiteConnection connection = new SQLiteConnection( dbHelper.connectionString ) )
				{
					connection.Open();
					using( SQLiteCommand command = new SQLiteCommand( query, connection ) )
					{
						using( SQLiteDataReader reader = command.ExecuteReader() )
						{
							while( reader.Read() )
							{
								if( json != "{" )
								{
									json += ",";
								}
								json += "\"" + reader[COLUMN_KEY].ToString() + "\":" + reader[COLUMN_VALUE].ToString();
							}
						}
					}
				}
				json += "}";
				return json;
			}

			/// <summary>
			/// JObject.Parse requires a JSON object. Each property is written compactly with
			/// Formatting.None, so {"a": [1, 2]} stores [1,2] under a. Keys not in the object keep
			/// their rows.
			/// </summary>
			public void savePreference( string json )
			{
				IDictionary<string, JToken> preferences = JObject.Parse(json);
				foreach (KeyValuePair<string, JToken> preference in preferences)
				{
					string key = preference.Key;
					string value = preference.Value.ToString( Formatting.None );

					string query = @"INSERT INTO " + TABLE_PREFERENCES + " VALUES (@key,@value)";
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
			}

			public void updateMode()
			{
				// The value keeps its quotes so it stays a valid JSON string inside the
				// loadPreferences output. ModeUSB wins when both flags are set, and neither flag
				// gives "Default".
				string modeValue = "\"Default\"";
				if ( MiraTec.Properties.Settings.Default.ModeUSB )
				{
					modeValue = "\"USB\"";
				}
				else if ( MiraTec.Properties.Settings.Default.ModeStandalone )
				{
					modeValue = "\"Standalone\"";
				}
				
				string query = @"INSERT INTO " + TABLE_PREFERENCES + " VALUES (@key,@value)";
				using( SQLiteConnection connection = new SQLiteConnection( dbHelper.connectionString ) )
				{
					connection.Open();
					using( SQLiteCommand command = new SQLiteCommand( query, connection ) )
					{
						command.Parameters.AddWithValue( "@key", "mode" );
						command.Parameters.AddWithValue( "@value", modeValue );
						command.ExecuteNonQuery();
					}
				}
			}

			public void CopyToDB( SQLiteConnection connection, String dbNamePrefix, String username, String bookId, DatabaseHelper.CopyUserData copyUserData )
			{
				string query = @"INSERT INTO " + dbNamePrefix + "preferences " +
					@"SELECT * FROM " + TABLE_PREFERENCES;
				// With CopyUserData.None only the last_user_auth_token row is copied; any other
				// value copies every row.
				if( copyUserData == DatabaseHelper.CopyUserData.None )
				{
					query = @"INSERT INTO " + dbNamePrefix + "preferences " +
						@"SELECT * FROM " + TABLE_PREFERENCES +
						" WHERE " + COLUMN_KEY + @" = 'last_user_auth_token'";
				}
				using( SQLiteCommand command = new SQLiteCommand( query, connection ) )
				{
					command.ExecuteNonQuery();
				}
			}
		}
	}
}
