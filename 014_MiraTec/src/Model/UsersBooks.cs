/*
 * Keeps the licence and usage fields of the users_books table per user and book, and moves them
 * between rows and BookVO objects. saveUsersBooks makes the stored rows of a user match the user's
 * book list by upserting each book and deleting the rest. It then reads the rows back into the
 * same BookVO objects through readBookInfos, which the load paths also use to fill a book. The
 * reading-position methods and setBookAssociated work on the helper's current user, while the last
 * user data date methods take the user as an argument. CopyToDB copies one row to another database
 * on a caller-owned connection. It can first pull user data back from that database, or clear the
 * reading position in the copy.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MiraTec.Model.VO;
using System.Data.SQLite;
using Newtonsoft.Json;

namespace MiraTec.Model
{
    public class UsersBooks
    {
        private const string TABLE_USERS_BOOKS = "users_books";

        private const string USER_USERNAME = "user_username";
        private const string BOOK_ID = "book_id";
        private const string BOOK_EXPIRATION_DATE = "userbook_expiration_date";
        private const string BOOK_URL_LOCAL_CACHE = "userbook_url_local_cache";
        private const string BOOK_LAST_OPEN_DATE = "userbook_last_open_date";
        private const string BOOK_LAST_OPEN_PAGE = "userbook_last_open_page";
        private const string BOOK_NUMBER_DOWNLOADS_LIMIT = "userbook_number_downloads_limit";
        private const string BOOK_NUMBER_DOWNLOADS = "userbook_number_downloads";
        private const string BOOK_IS_ASSOCIATED = "userbook_is_associated";
        private const string BOOK_LAST_USER_DATA_DATE = "userbook_last_user_data_date";
        private const string BOOK_NUMBER_COPY_USB_LIMIT = "userbook_number_copy_usb_limit";
        private const string BOOK_NUMBER_COPY_USB = "userbook_number_copy_usb";

        private DatabaseHelper dbHelper;

        public UsersBooks(DatabaseHelper databaseHelper)
        {
            dbHelper = databaseHelper;
            CreateSchema();
        }

        private void CreateSchema()
        {
            // UNIQUE on user and book with ON CONFLICT IGNORE makes a plain INSERT of an existing
            // pair a silent no-op. saveUsersBooks relies on this before its UPDATE.
            string create = "CREATE TABLE IF NOT EXISTS users_books ("+

                USER_USERNAME+" TEXT NOT NULL REFERENCES "+DatabaseHelper.TABLE_USERS+"('"+DatabaseHelper.USER_USERNAME+"'),"+
                BOOK_ID + " TEXT NOT NULL REFERENCES " + DatabaseHelper.TABLE_BOOKS + "('" + DatabaseHelper.BOOK_ID + "'),"+

                BOOK_EXPIRATION_DATE+" TEXT,"+
                BOOK_URL_LOCAL_CACHE + " TEXT," +
                BOOK_LAST_OPEN_DATE + " TEXT," +
                BOOK_LAST_OPEN_PAGE + " TEXT," +
                BOOK_NUMBER_DOWNLOADS_LIMIT + " INTEGER," +
                BOOK_NUMBER_DOWNLOADS + " INTEGER DEFAULT 0," +
                BOOK_IS_ASSOCIATED + " INTEGER DEFAULT 0,"+
                BOOK_LAST_USER_DATA_DATE + " TEXT,"+
                BOOK_NUMBER_COPY_USB_LIMIT + " INTEGER," +
                BOOK_NUMBER_COPY_USB + " INTEGER DEFAULT 0,"+
            
            " UNIQUE ("+USER_USERNAME+","+BOOK_ID+") ON CONFLICT IGNORE)";

            dbHelper.ExecuteNonQuery(create);

            // CREATE TABLE IF NOT EXISTS does not change an existing table, so databases whose
            // previous version is above 0 and below 2001004 get the two USB copy columns added
            // here. A previousVersion of 0 skips this step.
            if (dbHelper.previousVersion > 0 && dbHelper.previousVersion < 2001004)
            {
                create = "ALTER TABLE " + TABLE_USERS_BOOKS+" ADD COLUMN "+BOOK_NUMBER_COPY_USB_LIMIT+" INTEGER";
                dbHelper.ExecuteNonQuery(create);

                create = "ALTER TABLE " + TABLE_USERS_BOOKS+" ADD COLUMN "+BOOK_NUMBER_COPY_USB+" INTEGER DEFAULT 0";
                dbHelper.ExecuteNonQuery(create);
            }
        }

        public void saveUsersBooks(UserVO user)
        {
            // Starts as every stored book id of the user. Ids still present in the user's list are
            // removed from it, and whatever remains is deleted afterwards.
            List<string> booksToRemove = new List<string>();

            string select = "SELECT " + BOOK_ID + " FROM " + TABLE_USERS_BOOKS + " WHERE " + USER_USERNAME + " = @username";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(select, conn))
                {
                    cmd.Parameters.AddWithValue("@username", user.username);

                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            var bookId = r.GetValue(0);
                            if (bookId != DBNull.Value && bookId != null)
                            {
                                booksToRemove.Add(r.GetString(0));
                            }
                        }
                    }
                }
            }
            // For example, with stored books A, B and C and a list of B and D, B is updated, D is
            // inserted, and A and C are deleted.
            foreach (BookVO book in user.books)
            {
                // RemoveAll drops every copy of the id, so duplicate stored ids are also kept.
                booksToRemove.RemoveAll(item => item == book.id);
                // The INSERT creates the pair with default values or is ignored if it exists. The
                // UPDATE then sets the six fields on either row. Association, last open date and
                // page, and last user data date are not written here.
                var insert = "INSERT INTO users_books (user_username,book_id) VALUES (@username,@bookid);" +
                    "UPDATE users_books SET userbook_expiration_date = @expiredat," +
                    BOOK_URL_LOCAL_CACHE + " = @urllocalcache," +
                    BOOK_NUMBER_DOWNLOADS_LIMIT + " = @downloadslimit," +
                    BOOK_NUMBER_DOWNLOADS + " = @downloads," +
                    BOOK_NUMBER_COPY_USB_LIMIT + " = @copyUSBlimit," +
                    BOOK_NUMBER_COPY_USB + " = @copyUSB" +
                    " WHERE user_username= @username AND book_id= @bookid";

                // A separate connection is opened for each book.
                using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
                {
                    conn.Open();

                    using (SQLiteCommand insertCmd = new SQLiteCommand(insert, conn))
                    {
                        insertCmd.Parameters.AddWithValue("@username", user.username);
                        insertCmd.Parameters.AddWithValue("@bookid", book.id);
                        insertCmd.Parameters.AddWithValue("@expiredat", book.expired_at);
                        insertCmd.Parameters.AddWithValue("@urllocalcache", book.url_local_cache);
                        insertCmd.Parameters.AddWithValue("@downloadslimit", book.number_downloads_limit);
                        insertCmd.Parameters.AddWithValue("@downloads", book.number_downloads);
                        insertCmd.Parameters.AddWithValue("@copyUSBlimit", book.number_copy_usb_limit);
                        insertCmd.Parameters.AddWithValue("@copyUSB", book.number_copy_usb);

                        insertCmd.ExecuteNonQuery();
                    }
                }
            }
            foreach (var item in booksToRemove)
            {
                var delete = "DELETE FROM " + TABLE_USERS_BOOKS + " WHERE " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

                using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
                {
                    conn.Open();

                    using (SQLiteCommand deleteCmd = new SQLiteCommand(delete, conn))
                    {
                        deleteCmd.Parameters.AddWithValue("@bookId", item);
                        deleteCmd.Parameters.AddWithValue("@username", user.username);

                        deleteCmd.ExecuteNonQuery();
                    }
                }
            }
            // Reads the rows back into the same objects. This fills the fields the save does not
            // write, such as association and reading position, plus any column defaults.
            updateUserBooksData(user);
        }

        /// <summary>
        /// Appends to user.books without clearing it, so a list that already has entries keeps
        /// them.
        /// </summary>
        public void loadUsersBooks(UserVO user)
        {
            var req = "SELECT * FROM " + TABLE_USERS_BOOKS + " WHERE " + USER_USERNAME + " = @username";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    cmd.Parameters.AddWithValue("@username", user.username);

                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            BookVO book = new BookVO();
                            // The cast needs a non-NULL book id, which the NOT NULL column
                            // provides.
                            book.id = (string)r[BOOK_ID];

                            readBookInfos(r, book);

                            user.books.Add(book);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the user has no row for the book. The UNIQUE constraint allows at most
        /// one row.
        /// </summary>
        public BookVO loadUserBook(string username, string bookId)
        {
            BookVO book = null;

            var req = "SELECT * FROM " + TABLE_USERS_BOOKS + " WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookId";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    cmd.Parameters.AddWithValue("@username", username);
                    cmd.Parameters.AddWithValue("@bookid", bookId);

                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            book = new BookVO();
                            book.id = (string)r[BOOK_ID];

                            readBookInfos(r, book);
                        }
                    }
                }
            }

            return book;
        }

        private void updateUserBooksData(UserVO user)
        {
            // Builds an IN list with one numbered parameter per book. For three books the list is
            // "in (@bookId0,@bookId1,@bookId2)", and the loop below binds the same numbers in the
            // same order.
            var req = "SELECT * FROM " + TABLE_USERS_BOOKS + " WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " in (";

            //add books id
            bool first = true;
            int bookIndex = 0;
            Dictionary<string, BookVO> bookIdToBook = new Dictionary<string, BookVO>();
            foreach (BookVO book in user.books)
            {
                if (!first)
                {
                    req += ",";
                }
                req += "@bookId" + bookIndex;
                bookIndex++;

                first = false;

                // A book id that appears twice in user.books makes Dictionary.Add throw
                // ArgumentException before any query runs.
                bookIdToBook.Add(book.id, book);
            }

            req += ")";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    cmd.Parameters.AddWithValue("@username", user.username);
                    int paramIndex = 0;
                    foreach (BookVO book in user.books)
                    {
                        cmd.Parameters.AddWithValue("@bookId" + paramIndex, book.id);
                        paramIndex++;
                    }

                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            string bookId = (string)r[BOOK_ID];
                            // Every returned id came from the list, so the lookup finds its
                            // BookVO, and the book is filled in place inside user.books.
                            BookVO book = bookIdToBook[bookId];

                            readBookInfos(r, book);
                        }
                    }
                }
            }
        }

        private void readBookInfos(SQLiteDataReader reader, BookVO book)
        {
            // as string and as long? turn NULL columns into null, so limits and counters may be
            // null.
            book.expired_at = reader[BOOK_EXPIRATION_DATE] as string;
            book.url_local_cache = reader[BOOK_URL_LOCAL_CACHE] as string;
            book.number_downloads_limit = reader[BOOK_NUMBER_DOWNLOADS_LIMIT] as long?;
            book.number_downloads = reader[BOOK_NUMBER_DOWNLOADS] as long?;
            // This cast needs a non-NULL value. Rows inserted through this class get the default
            // 0.
            book.userbook_is_associated = (long)reader[BOOK_IS_ASSOCIATED] == 1;
            book.userbook_last_open_date = reader[BOOK_LAST_OPEN_DATE] as string;
            book.userbook_last_open_page = reader[BOOK_LAST_OPEN_PAGE] as string;
            book.number_copy_usb_limit = reader[BOOK_NUMBER_COPY_USB_LIMIT] as long?;
            book.number_copy_usb = reader[BOOK_NUMBER_COPY_USB] as long?;
        }

        public void setBookAssociated(string bookId, bool value)
        {
            // The flag is written as a literal 1 or 0. When no row matches, nothing changes.
            var req = "UPDATE users_books SET "+BOOK_IS_ASSOCIATED+ (value ? " = 1" : " = 0")+" WHERE user_username= @username AND book_id= @bookid";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    // Requires dbHelper.currentUser to be set; the row is chosen for that user.
                    cmd.Parameters.AddWithValue("@username", dbHelper.currentUser.username);
                    cmd.Parameters.AddWithValue("@bookid", bookId);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void setLastOpenPage(string pageData, string bookId)
        {
            var req = "UPDATE users_books SET "+BOOK_LAST_OPEN_PAGE+" = @pageData,"+BOOK_LAST_OPEN_DATE+" = @date WHERE user_username= @username AND book_id= @bookid";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    cmd.Parameters.AddWithValue("@username", dbHelper.currentUser.username);
                    cmd.Parameters.AddWithValue("@bookid", bookId);
                    cmd.Parameters.AddWithValue("@pageData", pageData);
                    // Local time in year-month-day, "T", hour:minute:second form, followed by the
                    // UTC offset such as +01:00.
                    var dateTime = DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'sszzz");
                    cmd.Parameters.AddWithValue("@date", dateTime);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        public string GetLastOpenPage(string bookId)
        {
            var req = "SELECT " + BOOK_LAST_OPEN_PAGE + " FROM " + TABLE_USERS_BOOKS + " WHERE " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    cmd.Parameters.AddWithValue("@username", dbHelper.currentUser.username);
                    cmd.Parameters.AddWithValue("@bookid", bookId);

                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            var donnee = r.GetValue(0);
                            // A NULL column gives null, just as a missing row does below.
                            if (donnee == DBNull.Value || donnee == null)
                            {
                                return null;
                            }
                            return r.GetString(0);
                        }
                    }
                }
            }

            return null;
        }

        public void DeleteBook(string bookId)
        {
            // Removes the book for every user, not only the current one.
            var req = "DELETE FROM " + TABLE_USERS_BOOKS + " WHERE " + BOOK_ID + " = @id";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    cmd.Parameters.AddWithValue("@id", bookId);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Stamps the row with the current local time in the same format as setLastOpenPage, for
        /// GetLastUserDataDate to parse.
        /// </summary>
        public void SetLastUserDataDate(string username, string bookId)
        {
            var req = "UPDATE " + TABLE_USERS_BOOKS + " SET " + BOOK_LAST_USER_DATA_DATE + " = @date WHERE " + USER_USERNAME + "= @username AND " + BOOK_ID + "= @bookid";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    cmd.Parameters.AddWithValue("@username", username);
                    cmd.Parameters.AddWithValue("@bookid", bookId);
                    var dateTime = DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'sszzz");
                    cmd.Parameters.AddWithValue("@date", dateTime);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        public DateTime GetLastUserDataDate(string username, string bookId)
        {
            var req = "SELECT " + BOOK_LAST_USER_DATA_DATE + " FROM " + TABLE_USERS_BOOKS + " WHERE " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    cmd.Parameters.AddWithValue("@bookId", bookId);
                    cmd.Parameters.AddWithValue("@username", username);

                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            var donnee = r.GetValue(0);
                            if (donnee == DBNull.Value || donnee == null)
                            {
                                return DateTime.MinValue;
                            }
                            // Convert.ToDateTime parses with the current culture and applies the
                            // stored offset, giving local time. A missing row or NULL value gives
                            // DateTime.MinValue.
                            return Convert.ToDateTime(r.GetString(0));
                        }
                    }
                }
            }

            return DateTime.MinValue;
        }

        public void CopyToDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId, DatabaseHelper.CopyUserData copyUserData)
        {
            string req = "";
            if (copyUserData == DatabaseHelper.CopyUserData.FromOtherToDB)
            {
                // When pulling from the other database, the user data fields are first taken from
                // it into the local row, so the following copy back carries them. A missing remote
                // row leaves them unchanged.
                req = req + "UPDATE users_books SET " + BOOK_LAST_USER_DATA_DATE + " = (SELECT " + BOOK_LAST_USER_DATA_DATE + " FROM " + dbNamePrefix + "users_books WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookId), " + BOOK_LAST_OPEN_DATE + " = (SELECT " + BOOK_LAST_OPEN_DATE + " FROM " + dbNamePrefix + "users_books WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookId), " + BOOK_LAST_OPEN_PAGE + " = (SELECT " + BOOK_LAST_OPEN_PAGE + " FROM " + dbNamePrefix + "users_books WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookId) WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookId AND EXISTS (SELECT 1 FROM " + dbNamePrefix + "users_books WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookId); ";
            }
            // OR REPLACE on the statement overrides the table's ON CONFLICT IGNORE, so an existing
            // row in the other database is overwritten. For values other than None and
            // FromOtherToDB, the row is copied as is.
            req = req + "INSERT OR REPLACE INTO " + dbNamePrefix + "users_books SELECT * FROM users_books WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookid;";
            if (copyUserData == DatabaseHelper.CopyUserData.None)
            {
                // With None, the copy loses its reading position but keeps its last user data
                // date.
                req = req + "UPDATE " + dbNamePrefix + "users_books SET " + BOOK_LAST_OPEN_DATE + " = null, " + BOOK_LAST_OPEN_PAGE + " = null WHERE "+USER_USERNAME+" = @username AND "+BOOK_ID+" = @bookid;";
            }

            // A single command runs every statement built above, in order. The caller owns the
            // connection.
            using (SQLiteCommand cmd2 = new SQLiteCommand(req, connection))
            {
                cmd2.Parameters.AddWithValue("@username", username);
                cmd2.Parameters.AddWithValue("@bookid", bookId);

                cmd2.ExecuteNonQuery();
            }
        }
    }
}
