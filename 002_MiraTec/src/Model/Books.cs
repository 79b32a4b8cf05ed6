/*
 * Stores the book catalogue as one row per book id. Each row holds the remote details (title,
 * public flag, update date, URLs, size) and the local state (download, cover and index dates,
 * teacher edition, externals). saveBooks is the main path: it upserts each incoming book and saves
 * its metadata through dbHelper.booksMetadata. It then hands DownloadManager the books whose cover
 * is missing or older than their update date, and reloads the stored rows into the same BookVO
 * objects. The set and update methods record later events such as a finished cover or book
 * download, an import or a deletion. PurgeableBooks combines download dates with the users_books
 * table to list books without a current user link. Every call opens its own connection from
 * dbHelper.connectionString.
 */
using MiraTec.Download;
using MiraTec.Model.VO;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace MiraTec.Model
{
    public class Books
    {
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

        public Books(DatabaseHelper databaseHelper)
        {
            dbHelper = databaseHelper;
            CreateSchema();
        }

        private void CreateSchema()
        {
            // ON CONFLICT IGNORE on book_id turns an INSERT of an existing id into a no-op, which
            // saveBooks and setBookImported rely on to create a row only when it is missing.
            string query = "CREATE TABLE IF NOT EXISTS books " +
                "(" +
                    "book_id TEXT PRIMARY KEY ON CONFLICT IGNORE,book_title TEXT,book_public INTEGER,book_teacher_edition INTEGER,book_update_date TEXT,book_download_date TEXT,book_last_local_index_date TEXT,book_last_local_cover_date TEXT,book_url_download TEXT,book_url_prefix TEXT,book_url_cover TEXT,book_size INTEGER,book_externals TEXT" +
                ")";
            dbHelper.ExecuteNonQuery(query);
            // Adds columns to tables created by older versions; a previousVersion of 0 skips both
            // steps, leaving the CREATE statement's full column list as the only schema source.
            if (dbHelper.previousVersion > 0 && dbHelper.previousVersion < 2001004)
            {
                query = "ALTER TABLE books ADD COLUMN book_size INTEGER";
                dbHelper.ExecuteNonQuery(query);
            }
            if (dbHelper.previousVersion > 0 && dbHelper.previousVersion < 2004000)
            {
                // Failures are only logged, so an ALTER that SQLite rejects, for instance on a
                // table that already has book_externals, does not stop construction.
                try 
                {
                    query = "ALTER TABLE books ADD COLUMN book_externals TEXT";
                    dbHelper.ExecuteNonQuery(query);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Error altering table books (adding colum book_externals) : "+e.Message);
                }
            }
        }

        public void saveBooks(List<BookVO> books)
        {
            foreach (BookVO book in books)
            {
                // The INSERT only takes effect for a new id; the UPDATE then refreshes the remote
                // fields and leaves the download, cover, index, teacher-edition and externals
                // columns as they were. The URL prefix and cover path are built from the id rather
                // than taken from the book.
                string query = "INSERT INTO books (book_id) VALUES (@id);" +
                    "UPDATE books SET book_title = @title,book_public = @public,book_update_date = @update,book_url_download = @urldownload,book_url_prefix = @urlprefix,book_url_cover = @urlcover,book_size = @size WHERE book_id= @id";

                using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
                {
                    connection.Open();

                    using (SQLiteCommand command = new SQLiteCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@id", book.id);
                        command.Parameters.AddWithValue("@title", book.title);
                        // Stored as the text "1" or "0"; the column's INTEGER affinity turns it
                        // into an integer, which readBookInfos compares with 1.
                        command.Parameters.AddWithValue("@public", book.@public ? "1" : "0");
                        command.Parameters.AddWithValue("@update", book.updated_at);
                        command.Parameters.AddWithValue("@urldownload", book.url_download);
                        command.Parameters.AddWithValue("@urlprefix", "/epubs/" + book.id + "/epub");
                        command.Parameters.AddWithValue("@urlcover", "/epubs/" + book.id + "/cover.jpg");
                        command.Parameters.AddWithValue("@size", book.size);
                        command.ExecuteNonQuery();
                    }
                }

                // save metadatas
                dbHelper.booksMetadata.saveBookMetaDatas(book);

                
            }

            //download covers
            downloadCovers(books);

            // retrieve downloaded infos
            loadBooks(books);
        }

        public void loadBooks(List<BookVO> books)
        {
            // Builds one numbered placeholder per book, e.g. three books give IN
            // (@bookId0,@bookId1,@bookId2); the parameter loop below binds the same indices in the
            // same list order.
            string query = "SELECT * FROM books WHERE book_id in (";
            bool first = true;
            int index = 0;
            Dictionary<string, BookVO> booksDictionary = new Dictionary<string, BookVO>();
            foreach (BookVO book in books)
            {
                if (!first)
                {
                    query += ",";
                }
                query += "@bookId" + index;
                index++;
                first = false;
                // Maps ids back to the caller's objects; a duplicate id in the input throws here,
                // and a book with no stored row is left untouched.
                booksDictionary.Add(book.id, book);
            }
            query += ")";

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    for (int i = 0; i < books.Count; i++)
                    {
                        command.Parameters.AddWithValue("@bookId" + i, books[i].id);
                    }

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string bookId = (string)reader[BOOK_ID];
                            BookVO book = booksDictionary[bookId];
                            readBookInfos(reader, book);
                        }
                    }
                }
            }
        }

        public BookVO loadBook(string bookId)
        {
            // Stays null when no row matches; otherwise a new BookVO is built with the requested
            // id.
            BookVO bookDownloaded = null;
            string query = "SELECT * FROM books WHERE book_id = @bookId";
            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@bookId", bookId);
                    using (var reader = command.ExecuteReader())
                    {
                        
                        while (reader.Read())
                        {
                            bookDownloaded = new BookVO();
                            bookDownloaded.id = bookId;

                            readBookInfos(reader, bookDownloaded);
                        }
                    }
                }
            }
            return bookDownloaded;
        }

        private void readBookInfos(SQLiteDataReader reader, BookVO book)
        {
            book.title = reader[BOOK_TITLE] as string;
            // book_public is NULL for imported rows, so NULL reads as false.
            book.@public = (reader[BOOK_PUBLIC] as long?) == 1;
            // Teacher edition stays NULL until setBookDownloaded writes it, so NULL reads as
            // false.
            if(reader[BOOK_TEACHER_EDITION] != DBNull.Value) {
                book.teacherEdition = (long)reader[BOOK_TEACHER_EDITION] == 1;
            } else {
                book.teacherEdition = false;
            }
            book.updated_at = reader[BOOK_UPDATE_DATE] as string;
            book.url_download = reader[BOOK_URL_DOWNLOAD] as string;
            book.url_prefix = reader[BOOK_URL_PREFIX] as string;
            book.url_cover = reader[BOOK_URL_COVER] as string;
            // A null download date marks a book that is not currently downloaded; setBookDeleted
            // clears it again and PurgeableBooks only considers rows where it is set.
            book.download_date = reader[BOOK_DOWNLOAD_DATE] as string;
            book.size = reader[BOOK_SIZE] as long?;

            // Each loaded book also pulls its metadata, so loadBooks issues one metadata load per
            // returned row.
            dbHelper.booksMetadata.loadBookMetaData(book);
        }


        private void downloadCovers(List<BookVO> books)
        {
            string[] bookIdsParameterArray = new string[books.Count];
            for (int i = 0; i < books.Count; i++)
            {
                bookIdsParameterArray[i] = string.Format("@bookId{0}", i);
            }

            List<BookVO> booksToDownload = new List<BookVO>();

            // Selects the books whose cover was never recorded or whose recorded cover date sorts
            // before the update date; both dates are compared as text, so they need a format that
            // orders lexically.
            string query = string.Format("SELECT book_id,book_update_date,book_url_cover,book_url_download FROM books WHERE (book_last_local_cover_date IS NULL OR book_last_local_cover_date ='' OR book_last_local_cover_date < book_update_date) AND (book_id IN ({0}))", string.Join(", ", bookIdsParameterArray));

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    for (int i = 0; i < books.Count; i++)
                    {
                        command.Parameters.AddWithValue(bookIdsParameterArray[i], books[i].id);
                    }

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Fresh objects carry only the four columns a cover download uses, not
                            // the caller's BookVO; the string casts require these columns to be
                            // non-NULL.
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

            // Called even when no cover needs downloading, with an empty list.
            DownloadManager.Instance.downloadCovers(booksToDownload);
        }

        public void setCoverDownloaded(BookVO book)
        {
            string query = "UPDATE books SET book_last_local_cover_date = @coverupdate WHERE book_id = @id";

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@id", book.id);
                    // Records the book's update date as the cover date, so downloadCovers skips
                    // this book until book_update_date moves past it.
                    command.Parameters.AddWithValue("@coverupdate", book.updated_at);
                    command.ExecuteNonQuery();
                }
            }



        }

        public void setBookDownloaded(BookVO book)
        {

            string query = "UPDATE books SET book_download_date = @bookdownload,book_teacher_edition = @teacherEdition WHERE book_id = @id";

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@id", book.id);
                    // The download date is set to the book's update date, not the current time, in
                    // the same way cover dates are recorded.
                    command.Parameters.AddWithValue("@bookdownload", book.updated_at);
                    command.Parameters.AddWithValue("@teacherEdition", book.teacherEdition ? "1" : "0");
                    command.ExecuteNonQuery();
                }
            }



        }

        public void updateBookSize(BookVO book)
        {

            string query = "UPDATE books SET book_size = @booksize WHERE book_id = @id";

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

        public void setBookImported(BookVO book)
        {
            // Creates a bare row for an imported book, which is ignored if the id already exists,
            // and then marks it downloaded; the title, public flag and URLs stay NULL until
            // saveBooks fills them for that id.
            string query = "INSERT INTO books (book_id) VALUES (@id);";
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

        public void setBookDeleted(BookVO book)
        {
            string query = "UPDATE books SET book_download_date = @bookdownload WHERE book_id = @id";

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@id", book.id);
                    // Keeps the row and its catalogue data and changes only the download date.
                    command.Parameters.AddWithValue("@bookdownload", null);
                    command.ExecuteNonQuery();
                }
            }
        }

        public void DeleteBook(string bookId)
        {
            // Removes the whole row, unlike setBookDeleted; metadata stored through booksMetadata
            // is not touched here.
            string query = "DELETE FROM books WHERE book_id = @id";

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

            string query = "UPDATE books SET book_externals = @externals WHERE book_id = @id";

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

        public string getBookExternals(string bookId)
        {
            string query = "SELECT book_externals FROM books WHERE book_id = @bookId";
            string result = null;

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@bookId", bookId);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var value = reader.GetValue(0);
                            // Returns the first non-NULL value; null comes back for a missing row
                            // or a NULL column.
                            if (value != DBNull.Value && value != null)
                            {
                                return reader.GetString(0);
                            }
                        }
                    }
                }
            }

            return result;
        }

        public bool HasBooks()
        {
            string query = "SELECT book_id FROM books";

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    using (var reader = command.ExecuteReader())
                    {
                        // Returns true at the first row read; an empty table returns false.
                        while (reader.Read())
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void CopyToDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId)
        {
            // Copies only the row for bookId and replaces any row with the same id in the target;
            // SELECT * relies on both tables having the same columns in the same order.
            using (SQLiteCommand command = new SQLiteCommand("INSERT OR REPLACE INTO " + dbNamePrefix + "books SELECT * FROM books WHERE book_id = @id", connection))
            {
                command.Parameters.AddWithValue("@id", bookId);
                command.ExecuteNonQuery();
            }
        }

        public List<string> PurgeableBooks()
        {
            List<string> books = new List<string>();
            // Lists downloaded books that either have a user link expired before now and no link
            // that is open-ended or still running, or have no user link at all. DISTINCT is needed
            // because the LEFT JOIN yields one row per user link.
            string query = @"SELECT DISTINCT B.book_id
            FROM books B
                LEFT JOIN users_books U ON B.book_id = U.book_id
            WHERE
                B.book_download_date IS NOT NULL
                AND
                 (
                    (
                        U.userbook_expiration_date IS NOT NULL
                        AND
                        U.userbook_expiration_date < @date
                        AND
                        B.book_id NOT IN(SELECT DISTINCT U2.book_id FROM users_books U2 where(U2.userbook_expiration_date IS NULL OR U2.userbook_expiration_date > @date))
                    )
                    OR
                    (B.book_id NOT IN(SELECT DISTINCT U3.book_id FROM users_books U3))
                )";
            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    // Gives the current local time with its UTC offset; expiration dates are
                    // compared with it as text, so they must use the same format for the ordering
                    // to hold.
                    String date = DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'sszzz");
                    command.Parameters.AddWithValue("@date", date);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            books.Add(reader[BOOK_ID] as string);
                        }
                    }
                }
            }
            return books;
        }
    }
}
