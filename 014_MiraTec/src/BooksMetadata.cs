/*
 * Stores per-book metadata in "books_metadatas" as rows of book id, key and JSON text. The UNIQUE
 * (key, book_id) constraint with ON CONFLICT REPLACE makes each save of a key overwrite that
 * book's earlier value. saveBookMetaDatas serializes each value with Json.NET, and
 * loadBookMetaData parses the text back into book.metadatas; Books calls both. CopyToDB copies one
 * book's rows over the caller's connection.
 */
using System;
using System.Data.SQLite;

using System.Collections.Generic;
using MiraTec.Model.VO;
using Newtonsoft.Json;

namespace MiraTec {
	namespace Model {
		public class BooksMetadata {
			public const string TABLE_BOOKS_METADATAS = "books_metadatas";
			public const string BOOK_ID = "book_id";
			const string METADATA_KEY = "metadata_key";
			const string METADATA_VALUE = "metadata_value";

			private DatabaseHelper dbHelper;

			public BooksMetadata( DatabaseHelper databaseHelper )
			{
				dbHelper = databaseHelper;
				CreateSchema();
			}

			private void CreateSchema()
			{
				string query =
					@"CREATE TABLE IF NOT EXISTS " + TABLE_BOOKS_METADATAS + @" (" +
					@" " + BOOK_ID + @" TEXT NOT NULL REFERENCES books('book_id')," +
					@" " + METADATA_KEY + @" TEXT," +
					@" " + METADATA_VALUE + @" TEXT, " +
					"UNIQUE (" + METADATA_KEY + ","+ BOOK_ID + ") ON CONFLICT REPLACE" +
					@")";

				dbHelper.ExecuteNonQuery( query );
			}

			/// <summary>
			/// Returns early when there is no dictionary. Rows are only added or replaced, so a key
			/// removed from the dictionary keeps its old row. Each entry opens a separate
			/// connection.
			/// </summary>
			public void saveBookMetaDatas( BookVO book )
			{
				if (book.metadatas == null || book.metadatas.Keys == null) {
					return;
				}

				foreach (KeyValuePair<string,object> entry in book.metadatas)
				{
					string query = @"INSERT INTO " + TABLE_BOOKS_METADATAS + " VALUES (@id, @metadatakey, @metadatavalue)";
					using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
					{
						connection.Open();
						using (SQLiteCommand command = new SQLiteCommand(query, connection))
						{
							command.Parameters.AddWithValue("@id", book.id);
							command.Parameters.AddWithValue("@metadatakey", entry.Key);
							command.Parameters.AddWithValue("@metadatavalue", JsonConvert.SerializeObject(entry.Value));
							command.ExecuteNonQuery();
						}
					}
				}
			}

			/// <summary>
			/// Rows with a NULL key or value are skipped. The dictionary is created only when a row
			/// is read, so a book with no rows keeps metadatas as it was, possibly null. Entries
			/// already in the dictionary but not stored are kept.
			/// </summary>
			public void loadBookMetaData( BookVO book )
			{
				string query = @"SELECT * FROM " + TABLE_BOOKS_METADATAS + @" WHERE " + BOOK_ID + @" = @bookId";

				using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();
					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						command.Parameters.AddWithValue("@bookId", book.id);
						using( SQLiteDataReader reader = command.ExecuteReader() )
						{							
							while( reader.Read() )
							{
								string metadataKey = reader[METADATA_KEY] as string;
								string metadataValue = reader[METADATA_VALUE] as string;
								
								if (metadataKey != null && metadataValue != null) 
								{
									if (book.metadatas == null)
									{
										book.metadatas = new Dictionary<string, object>();
									}
									book.metadatas[metadataKey] = JsonConvert.DeserializeObject(metadataValue);
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// INSERT OR REPLACE lets the copied rows replace matching ones in the target table.
			/// </summary>
			public void CopyToDB( SQLiteConnection connection, String dbNamePrefix, String username, String bookId )
			{
				string query = @"INSERT OR REPLACE INTO " + dbNamePrefix + "books_metadatas " +
					@"SELECT * FROM " + TABLE_BOOKS_METADATAS +
					@" WHERE " + BOOK_ID + @" = @id";
				using( SQLiteCommand command = new SQLiteCommand( query, connection ) )
				{
					command.Parameters.AddWithValue( "@id", bookId );
					command.ExecuteNonQuery();
				}
			}
		}
	}
}
