/*
 * Maintains the "books" table, one row per book id, holding catalogue data from BookVO objects
 * plus local state such as download date, cover date, size and externals. saveBooks is the main
 * path: it upserts each book and saves its metadata through dbHelper.booksMetadata. It then asks
 * DownloadManager for covers that are out of date and reloads the rows into the same BookVO
 * objects. Reads go through readBookInfos, which also loads metadata for each book. Every method
 * opens its own connection from dbHelper.connectionString, except CopyToDB, which runs on the
 * connection passed in.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SQLite;

using System.Collections.Generic;
using MiraTec.Model.VO;
using Newtonsoft.Json;
using MiraTec.Download;

namespace MiraTec {
	namespace Model {
		public class Books {
			public const string TABLE_BOOKS = "books";
			public const string BOOK_ID = "book_id";
			private const string BOOK_TITLE = "book_title";
			private const string BOOK_PUBLIC = "book_public";
			private const string BOOK_TEACHER_EDITION = "book_teacher_edition";
			private const string BOOK_UPDATE_DATE = "book_update_date";
			private const string BOOK_DOWNLOAD_DATE = "book_download_date";
			private const string BOOK_LAST_LOCAL_INDEX_UPDATE_DATE = "book_last_local_index_date";
			private const string BOOK_LAST_LOCAL_COVER_UPDATE_DATE = "book_last_local_cover_date";
			private const string BOOK_URL_DOWNLOAD = "book_url_download";
			private const string BOOK_URL_PREFIX = "book_url_prefix";
			private const string BOOK_URL_COVER = "book_url_cover";
			private const string BOOK_SIZE = "book_size";
			private const string BOOK_EXTERNALS = "book_externals";
			
			private DatabaseHelper dbHelper;

			public Books( DatabaseHelper databaseHelper )
			{
				dbHelper = databaseHelper;
				CreateSchema();
			}

			private void CreateSchema()
			{
				// The CREATE lists every column, so a new database already has book_size and
				// book_externals. ON CONFLICT IGNORE on the id makes a second INSERT of the same
				// id do nothing.
				string query =
					@"CREATE TABLE IF NOT EXISTS " + TABLE_BOOKS + @" (" +
					@" " + BOOK_ID + @" TEXT PRIMARY KEY ON CONFLICT IGNORE," +
					@" " + BOOK_TITLE + @" TEXT," +
					@" " + BOOK_PUBLIC + @" INTEGER," +
					@" " + BOOK_TEACHER_EDITION + @" INTEGER," +
					@" " + BOOK_UPDATE_DATE + @" TEXT," +
					@" " + BOOK_DOWNLOAD_DATE + @" TEXT," +
					@" " + BOOK_LAST_LOCAL_INDEX_UPDATE_DATE + @" TEXT," +
					@" " + BOOK_LAST_LOCAL_COVER_UPDATE_DATE + @" TEXT," +
					@" " + BOOK_URL_DOWNLOAD + @" TEXT," +
					@" " + BOOK_URL_PREFIX + @" TEXT," +
					@" " + BOOK_URL_COVER + @" TEXT," +
					@" " + BOOK_SIZE + @" INTEGER," +
					@" " + BOOK_EXTERNALS + @" TEXT)";

				dbHelper.ExecuteNonQuery( query );
				
				// Only a database with a stored older version gets columns added, and a
				// previousVersion of 0 skips both blocks. With 2001000 both ALTERs run, with
				// 2003000 only book_externals is added, and from 2004000 on neither runs. In the
				// major*1000000 + minor*1000 + patch form built by
				// App.GetPreviousAndUpdateVersion, 2001004 would be 2.1.4.
				if (dbHelper.previousVersion > 0 && dbHelper.previousVersion < 2001004) {
					// We need to add a new column for the size
					query = @"ALTER TABLE " + TABLE_BOOKS +
						" ADD COLUMN " + BOOK_SIZE + " INTEGER";
					dbHelper.ExecuteNonQuery( query );					
				}

				if (dbHelper.previousVersion > 0 && dbHelper.previousVersion < 2004000) {
					// We need to add a new column for externals
					query = @"ALTER TABLE " + TABLE_BOOKS +
						" ADD COLUMN " + BOOK_EXTERNALS + " TEXT";
					dbHelper.ExecuteNonQuery( query );					
				}
			}

			public void saveBooks( List<BookVO> books )
			{
				foreach( BookVO book in books )
				{
					// The INSERT creates a row only for a new id, since the table ignores a
					// duplicate id, and the UPDATE then refreshes the catalogue columns. Both
					// statements run from one command text and share @id. Download date, teacher
					// edition, cover date and externals are not in the UPDATE, so that local state
					// survives a refresh.
					string query = @"INSERT INTO " + TABLE_BOOKS +
						" (" + BOOK_ID + ") VALUES (@id);" +
						"UPDATE " + TABLE_BOOKS + " SET " + BOOK_TITLE + " = @title," +
						BOOK_PUBLIC + " = @public," +
						BOOK_UPDATE_DATE + " = @update," +
						BOOK_URL_DOWNLOAD + " = @urldownload," +
						BOOK_URL_PREFIX + " = @urlprefix," +
						BOOK_URL_COVER + " = @urlcover," +
						BOOK_SIZE + " = @size " +
						" WHERE " + BOOK_ID + "= @id";
					using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
					{
						connection.Open();
						using (SQLiteCommand command = new SQLiteCommand(query, connection))
						{
							command.Parameters.AddWithValue("@id", book.id);
							command.Parameters.AddWithValue("@title", book.title);
							// The flag is bound as "1" or "0" text; the INTEGER column stores it
							// as an integer, which readBookInfos casts to long.
							command.Parameters.AddWithValue("@public", book.@public ? "1":"0");
							command.Parameters.AddWithValue("@update", book.updated_at);
							command.Parameters.AddWithValue("@urldownload", book.url_download);
							// Prefix and cover paths are built from the id rather than taken from
							// the book: id "abc" gives "/epubs/abc/epub" and
							// "/epubs/abc/cover.jpg".
							command.Parameters.AddWithValue("@urlprefix", "/epubs/" + book.id + "/epub");
							command.Parameters.AddWithValue("@urlcover", "/epubs/" + book.id + "/cover.jpg");
							command.Parameters.AddWithValue("@size", book.size);
							command.ExecuteNonQuery();
						}
					}
					dbHelper.booksMetadata.saveBookMetaDatas(book);
				}
				
				// Covers are checked only after every row is written, because downloadCovers
				// queries the table. loadBooks then overwrites the passed objects with the stored
				// values, including columns the caller did not set, such as download date.
				downloadCovers(books);

				loadBooks(books);
			}

			/// <summary>
			/// Fills the given BookVO objects in place from their rows. A book with no row is left
			/// as it was.
			/// </summary>
			public void loadBooks(List<BookVO> books) 
			{
				string query = @"SELECT * FROM " + TABLE_BOOKS + " WHERE " + BOOK_ID + " in (";
				bool first = true;
				int index = 0;
				Dictionary<string, BookVO> booksHash = new Dictionary<string, BookVO>();
				foreach( BookVO book in books )
				{
					if (!first)
						query += ",";
					// Builds one parameter per book: two books give "in (@bookId0,@bookId1)", and
					// these are bound by index in the loop below.
					query += "@bookId" + index;
					index++;
					first = false;
					// Dictionary.Add throws on a repeated id, so the list must not hold the same
					// id twice.
					booksHash.Add(book.id, book);
				}
				query += ")";

				using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();
					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						for (int i = 0; i < books.Count; i++) {
							command.Parameters.AddWithValue("@bookId" + i, books[i].id);
						}
						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while(reader.Read())
							{
								string bookId = (string)reader[BOOK_ID];
								BookVO book = booksHash[bookId];
									
								readBookInfos(reader, book);
							}
						}
					}
				}
			}
			
			/// <summary>
			/// Returns a new BookVO filled from the row, or null when the id is not in the table.
			/// </summary>
			public BookVO loadBook(string bookId)
			{
				BookVO book = null;
				
				string query = @"SELECT * FROM " + TABLE_BOOKS +
					" WHERE " + BOOK_ID + " = @bookId";

				using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();
					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						command.Parameters.AddWithValue("@bookId", bookId);
						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while(reader.Read())
							{
								book = new BookVO();
								book.id = bookId;
								readBookInfos(reader, book);
							}
						}
					}
				}
				return book;
			}


			/// <summary>
			/// book_public may be NULL for an imported book and is then read as false. Teacher edition may be NULL
			/// until setBookDownloaded runs, and is then read as false.
			/// </summary>
			private void readBookInfos( SQLiteDataReader reader, BookVO book )
			{
				book.title = reader[BOOK_TITLE] as string;
				// System.Data.SQLite returns integer columns as long, hence the cast before
				// comparing with 1.
				book.@public = reader[BOOK_PUBLIC] != DBNull.Value && (long)reader[BOOK_PUBLIC] == 1;
				Object teacherEdition = reader[BOOK_TEACHER_EDITION];
				bool teacherEditionNull = ((object)teacherEdition) == null || teacherEdition == DBNull.Value;
				book.teacherEdition = !teacherEditionNull ? (long)reader[BOOK_TEACHER_EDITION] == 1 : false;

				book.updated_at = reader[BOOK_UPDATE_DATE] as string;
				book.url_download = reader[BOOK_URL_DOWNLOAD] as string;
				book.url_prefix = reader[BOOK_URL_PREFIX] as string;
				book.url_cover = reader[BOOK_URL_COVER] as string;
				book.download_date = reader[BOOK_DOWNLOAD_DATE] as string;
				// A NULL size, as on a row made by setBookImported, reads as null.
				book.size = reader[BOOK_SIZE] as Nullable<long>;
				// Each book costs one more query here, for its metadata rows.
				dbHelper.booksMetadata.loadBookMetaData(book);
			}

			/// <summary>
			/// Among the given ids, selects books whose local cover date is NULL, empty or sorts
			/// before the update date. Both columns are TEXT, so this is a string comparison. Only
			/// id, update date, cover URL and download URL are copied into fresh BookVO objects for
			/// DownloadManager.
			/// </summary>
			private void downloadCovers(List<BookVO> books) 
			{
				String[] varNames = new String[books.Count];
				for (int i = 0; i < books.Count; i++) {
					varNames[i] = String.Format("@bookId{0}", i);
				}

				List<BookVO> booksToDownload = new List<BookVO>();

				String query = String.Format( "SELECT " 
					+ BOOK_ID + "," 
					+ BOOK_UPDATE_DATE + ", "
					+ BOOK_URL_COVER + ", "
					+ BOOK_URL_DOWNLOAD
					+ " FROM " 
					+ TABLE_BOOKS 
					+ " WHERE (" + BOOK_LAST_LOCAL_COVER_UPDATE_DATE + " IS NULL OR "+ BOOK_LAST_LOCAL_COVER_UPDATE_DATE + " ='' OR " + BOOK_LAST_LOCAL_COVER_UPDATE_DATE + " < " + BOOK_UPDATE_DATE + ")"
					+ " AND ("+ BOOK_ID + " IN (" + String.Join(", ", varNames) + "))");
				
				using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();
					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						for (int i = 0; i < books.Count; i++) {
							command.Parameters.AddWithValue(varNames[i], books[i].id);
						}
						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while(reader.Read())
							{
								BookVO book = new BookVO();
								book.id = (string)reader[BOOK_ID];
								book.updated_at = (string)reader[BOOK_UPDATE_DATE];
								book.url_cover = (string)reader[BOOK_URL_COVER];
								book.url_download = (string)reader[BOOK_URL_DOWNLOAD];
								booksToDownload.Add(book);
							}
						}
					}
				}
				
				DownloadManager.Instance.downloadCovers(booksToDownload);
			}

			/// <summary>
			/// Records the book's update date as its cover date. downloadCovers then skips that
			/// book until a later update date sorts above it.
			/// </summary>
			public void setCoverDownloaded(BookVO book) 
			{
				string query = @"UPDATE " + TABLE_BOOKS + " SET " + BOOK_LAST_LOCAL_COVER_UPDATE_DATE + " = @coverupdate " +
					" WHERE " + BOOK_ID + " = @id";
				using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();
					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						command.Parameters.AddWithValue("@id", book.id);
						command.Parameters.AddWithValue("@coverupdate", book.updated_at);
						command.ExecuteNonQuery();
					}
				}
			}

			/// <summary>
			/// updated_at is used as the download date, so the caller must set it first. Teacher
			/// edition is stored as "1" or "0".
			/// </summary>
			public void setBookDownloaded(BookVO book)
			{
				String query = @"UPDATE " + TABLE_BOOKS + 
					" SET " + BOOK_DOWNLOAD_DATE + " = @bookdownload," +
					BOOK_TEACHER_EDITION + " = @teacherEdition " +
					" WHERE " + BOOK_ID + " = @id";

				using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();
					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						command.Parameters.AddWithValue("@id", book.id);
						command.Parameters.AddWithValue("@bookdownload", book.updated_at);
						command.Parameters.AddWithValue("@teacherEdition", book.teacherEdition ? "1" : "0");
						command.ExecuteNonQuery();
					}
				}
			}

			public void updateBookSize(BookVO book)
			{
				String query = @"UPDATE " + TABLE_BOOKS + 
					" SET " + BOOK_SIZE + " = @booksize " +
					" WHERE " + BOOK_ID + " = @id";

				using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();
					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						command.Parameters.AddWithValue("@id", book.id);
						command.Parameters.AddWithValue("@booksize", book.size);
						command.ExecuteNonQuery();
					}
				}
			}
			
			/// <summary>
			/// The INSERT does nothing if the id already exists, and a row it creates holds only
			/// the id. setBookDownloaded then fills download date and teacher edition, and the
			/// other columns stay NULL.
			/// </summary>
			public void setBookImported(BookVO book) 
			{
				string query = @"INSERT INTO " + TABLE_BOOKS + " (" + BOOK_ID + ") VALUES (@id);";

				using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();
					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						command.Parameters.AddWithValue("@id", book.id);
						command.ExecuteNonQuery();
					}
				}

				setBookDownloaded(book);
			}

			/// <summary>
			/// Sets the download date to NULL but keeps the row, so the book stays in the catalogue
			/// with its metadata.
			/// </summary>
			public void setBookDeleted(BookVO book)
			{
				String query = @"UPDATE " + TABLE_BOOKS + 
					" SET " + BOOK_DOWNLOAD_DATE + " = @bookdownload" +
					" WHERE " + BOOK_ID + " = @id";

				using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();
					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						command.Parameters.AddWithValue("@id", book.id);
						command.Parameters.AddWithValue("@bookdownload", null);
						command.ExecuteNonQuery();
					}
				}
			}
			
			/// <summary>
			/// Removes the book row only. This statement leaves rows in books_metadatas untouched.
			/// </summary>
			public void DeleteBook(string bookId)
			{
				string query = @"DELETE FROM " + TABLE_BOOKS +
					" WHERE " + BOOK_ID + " = @id";

				using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();
					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						command.Parameters.AddWithValue("@id", bookId);
						command.ExecuteNonQuery();
					}
				}
			}

			public void setBookExternals(string bookId, string externals)
			{
				string query = @"UPDATE " + TABLE_BOOKS + 
					" SET " + BOOK_EXTERNALS + " = @externals" +
					" WHERE " + BOOK_ID + " = @id";

				using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();
					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						command.Parameters.AddWithValue("@id", bookId);
						command.Parameters.AddWithValue("@externals", externals);
						command.ExecuteNonQuery();
					}
				}
			}


			/// <summary>
			/// Returns null when the id has no row or its externals are NULL.
			/// </summary>
			public string getBookExternals(string bookId)
			{
				string query = @"SELECT " + BOOK_EXTERNALS + 
					@" FROM " + TABLE_BOOKS +
					@" WHERE " + BOOK_ID + @" = @bookId";

				using( SQLiteConnection connection = new SQLiteConnection( dbHelper.connectionString ) )
				{
					connection.Open();
					using( SQLiteCommand command = new SQLiteCommand( query, connection ) )
					{
						command.Parameters.AddWithValue( "@bookId", bookId );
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
			/// Stops at the first row, so the result is true as soon as the table holds any book.
			/// </summary>
			public bool HasBooks()
			{
				string query = @"SELECT " + BOOK_ID + @" FROM " + TABLE_BOOKS;

				using( SQLiteConnection connection = new SQLiteConnection( dbHelper.connectionString ) )
				{
					connection.Open();
					using( SQLiteCommand command = new SQLiteCommand( query, connection ) )
					{
						using( SQLiteDataReader reader = command.ExecuteReader() )
						{
							while( reader.Read() )
							{
								return true;
							}
						}
					}
				}
				return false;
			}

			/// <summary>
			/// INSERT OR REPLACE overrides the target table's conflict policy, so the copied row
			/// replaces any row with the same id there. The statement runs on the caller's
			/// connection, which is neither opened nor closed here.
			/// </summary>
			public void CopyToDB( SQLiteConnection connection, String dbNamePrefix, String username, String bookId )
			{
				string query = @"INSERT OR REPLACE INTO " + dbNamePrefix + "books " +
					@"SELECT * FROM " + TABLE_BOOKS + 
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
