/*
 * Keeps the per-user book records in a SQLite table: licence limits and counters, local cache
 * path, reading position, association flag and offline flag. The constructor creates the table and
 * adds newer columns according to the stored version, so every other method can assume the schema
 * exists. saveUsersBooks makes the table match a user's in-memory book list and then reads stored
 * values back into those same BookVO objects. The loaders and updateUserBooksData all map rows
 * through readBookInfos. Most methods open their own connection from dbHelper.connectionString,
 * but CopyToDB runs on a connection the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using MiraTec.Model.VO;

namespace MiraTec.Model
{
    public class UsersBooks
    {
        /// <summary>
        /// These column names must match the literal column names in the CREATE TABLE text in
        /// CreateSchema. That text spells each name out rather than using the constants, so
        /// renaming a constant alone would break every query built from it.
        /// </summary>
        const string TABLE_USERS_BOOKS="users_books";
        const string USER_USERNAME="user_username";
        const string BOOK_ID="book_id";
        const string BOOK_EXPIRATION_DATE="userbook_expiration_date";
        const string BOOK_URL_LOCAL_CACHE="userbook_url_local_cache";
        const string BOOK_LAST_OPEN_DATE="userbook_last_open_date";
        const string BOOK_LAST_OPEN_PAGE="userbook_last_open_page";
        const string BOOK_NUMBER_DOWNLOADS_LIMIT="userbook_number_downloads_limit";
        const string BOOK_NUMBER_DOWNLOADS="userbook_number_downloads";
        const string BOOK_IS_ASSOCIATED="userbook_is_associated";
        const string BOOK_LAST_USER_DATA_DATE="userbook_last_user_data_date";
        const string BOOK_NUMBER_COPY_USB_LIMIT="userbook_number_copy_usb_limit";
        const string BOOK_NUMBER_COPY_USB="userbook_number_copy_usb";
        const string BOOK_MODE_OFFLINE = "userbook_mode_offline";
        const string BOOK_EAN_SOURCE = "ean_source";
        /// <summary>
        /// Supplies the connection string, the previous schema version used for migration, the
        /// current user for the per-book setters and getters, and ExecuteNonQuery for the DDL.
        /// </summary>
        DatabaseHelper dbHelper;

        public UsersBooks(DatabaseHelper databaseHelper)
        {
            dbHelper=databaseHelper;
            // Running the schema step here means no query can reach a missing table through an
            // instance of this class.
            CreateSchema();
        }

        private void CreateSchema()
        {
            // The UNIQUE clause with ON CONFLICT IGNORE makes a second INSERT of the same user and
            // book silently do nothing. saveUsersBooks relies on this to use INSERT followed by
            // UPDATE as an upsert.
            String sql = "CREATE TABLE IF NOT EXISTS "+TABLE_USERS_BOOKS+" ("+
                                                "user_username TEXT NOT NULL REFERENCES users('user_username')"+
                                              ",book_id TEXT NOT NULL REFERENCES books('book_id')"+
                                              ",userbook_expiration_date TEXT"+
                                              ",userbook_url_local_cache TEXT"+
                                              ",userbook_last_open_date TEXT"+
                                              ",userbook_last_open_page TEXT"+
                                              ",userbook_number_downloads_limit INTEGER"+
                                              ",userbook_number_downloads INTEGER DEFAULT 0"+
                                              ",userbook_is_associated INTEGER DEFAULT 0"+
                                              ",userbook_last_user_data_date TEXT"+
                                              ",userbook_number_copy_usb_limit INTEGER"+
                                              ",userbook_number_copy_usb INTEGER DEFAULT 0"+
                                              ",userbook_mode_offline INTEGER DEFAULT 0"+
                                              ",ean_source TEXT, "+
                                              "UNIQUE (user_username,book_id) ON CONFLICT IGNORE)";
            dbHelper.ExecuteNonQuery(sql);
            // These migrations only run when previousVersion is above 0. Each block adds the
            // columns introduced after that version. Example: with previousVersion 2005000 the
            // first block is skipped, while the 3002000 and 3009000 blocks both run and add the
            // offline and source columns.
            if (dbHelper.previousVersion > 0 && dbHelper.previousVersion < 2001004) {
                sql = "ALTER TABLE " + TABLE_USERS_BOOKS + " ADD COLUMN " + BOOK_NUMBER_COPY_USB_LIMIT + " INTEGER";
                dbHelper.ExecuteNonQuery(sql);
                sql = "ALTER TABLE " + TABLE_USERS_BOOKS + " ADD COLUMN " + BOOK_NUMBER_COPY_USB + " INTEGER DEFAULT 0";
                dbHelper.ExecuteNonQuery(sql);
            }
            if (dbHelper.previousVersion > 0 && dbHelper.previousVersion < 3002000) {
                sql = "ALTER TABLE " + TABLE_USERS_BOOKS + " ADD COLUMN " + BOOK_MODE_OFFLINE + " INTEGER DEFAULT 0";
                dbHelper.ExecuteNonQuery(sql);
            }

            if (dbHelper.previousVersion > 0 && dbHelper.previousVersion < 3009000)
            {
                sql = "ALTER TABLE " + TABLE_USERS_BOOKS + " ADD COLUMN " + BOOK_EAN_SOURCE + " TEXT";
                dbHelper.ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// Reconciles the stored rows with user.books in three steps. It collects the stored ids,
        /// upserts each listed book while removing its id from that collection, and deletes
        /// whatever ids remain. It then refreshes every book from the database. Columns this method
        /// does not write, such as association, last open date and page, and last user data date,
        /// keep their stored values.
        /// </summary>
        public void saveUsersBooks(UserVO user)
        {
            List<string> oldBooks = new List<string>();
            string sql = "SELECT book_id FROM "+TABLE_USERS_BOOKS+" WHERE "+USER_USERNAME+" = @username";
            using (var connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@username", user.username);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            object val = reader.GetValue(0);
                            // Skips NULL ids, so GetString never runs on a DBNull.
                            if (val != System.DBNull.Value && val!= null)
                            {
                                oldBooks.Add(reader.GetString(0));
                            }
                        }
                    }
                }
            }
            foreach (var book in user.books)
            {
                // Removes every occurrence of the id, so the row for a still-owned book is not
                // deleted in the third step.
                oldBooks.RemoveAll(delegate(string item) { return item == book.id; });
                // Sends two statements in one command. For a book already stored, the INSERT is
                // ignored by the UNIQUE conflict rule and the UPDATE overwrites its eight columns.
                // For a new book, the INSERT creates a row with the column defaults, which the
                // UPDATE then fills.
                sql = "INSERT INTO "+TABLE_USERS_BOOKS+" ("+USER_USERNAME+","+BOOK_ID+") VALUES (@username,@bookid);"+
                      "UPDATE "+TABLE_USERS_BOOKS+" SET " +BOOK_EXPIRATION_DATE+" = @expiredat" +
                    "," + BOOK_URL_LOCAL_CACHE + " = @urllocalcache" +
                    "," + BOOK_NUMBER_DOWNLOADS_LIMIT + " = @downloadslimit" +
                    "," + BOOK_NUMBER_DOWNLOADS + " = @downloads" +
                    "," + BOOK_NUMBER_COPY_USB_LIMIT + " = @copyUSBlimit" +
                    "," + BOOK_NUMBER_COPY_USB + " = @copyUSB" +
                    "," + BOOK_MODE_OFFLINE + " = @modeoffline" + 
                    "," + BOOK_EAN_SOURCE + " = @eanSource"+
                    " WHERE " + USER_USERNAME +"= @username AND " + BOOK_ID + "= @bookid";

                using (var connection = new SQLiteConnection(dbHelper.connectionString))
                {
                    connection.Open();
                    using (var command = new SQLiteCommand(sql, connection))
                    {
                        command.Parameters.AddWithValue("@username", user.username);
                        command.Parameters.AddWithValue("@bookid", book.id);
                        command.Parameters.AddWithValue("@expiredat", book.expired_at);
                        command.Parameters.AddWithValue("@urllocalcache", book.url_local_cache);
                        command.Parameters.AddWithValue("@downloadslimit", book.number_downloads_limit);
                        command.Parameters.AddWithValue("@downloads", book.number_downloads);
                        command.Parameters.AddWithValue("@copyUSBlimit", book.number_copy_usb_limit);
                        command.Parameters.AddWithValue("@copyUSB", book.number_copy_usb);
                        command.Parameters.AddWithValue("@modeoffline", book.mode_offline);
                        command.Parameters.AddWithValue("@eanSource", book.ean_source);
                        command.ExecuteNonQuery();
                    }
                }
            }
            // Deletes the rows whose ids are still left over. Example: stored {A,B,C} and
            // user.books {A,C} leaves {B}, so only B's row is deleted.
            foreach (string oldBookId in oldBooks)
            {
                sql = "DELETE FROM "+TABLE_USERS_BOOKS+" WHERE "+BOOK_ID+" = @bookId AND "+USER_USERNAME+" = @username";
                using (var connection = new SQLiteConnection(dbHelper.connectionString))
                {
                    connection.Open();
                    using (var command = new SQLiteCommand(sql, connection))
                    {
                        command.Parameters.AddWithValue("@bookId", oldBookId);
                        command.Parameters.AddWithValue("@username", user.username);
                        command.ExecuteNonQuery();
                    }
                }
            }
            // Must run after the writes so the BookVOs also receive the columns this method never
            // sets.
            updateUserBooksData(user);
        }

        /// <summary>
        /// Adds a new BookVO for each stored row to user.books. Entries already in the list are
        /// left in place.
        /// </summary>
        public void loadUsersBooks(UserVO user)
        {
            string sql = "SELECT * FROM "+TABLE_USERS_BOOKS+" WHERE "+USER_USERNAME+" = @username";
            using (var connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@username", user.username);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            BookVO book = new BookVO();
                            // A direct cast is possible here because book_id is declared NOT NULL.
                            book.id = (string)reader[BOOK_ID];
                            readBookInfos(reader, book);
                            user.books.Add(book);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the user has no row for the book. The UNIQUE pair means at most one
        /// row can match.
        /// </summary>
        public BookVO loadUserBook(string username, string bookId) {
            BookVO result=null;

            string sql = "SELECT * FROM " + TABLE_USERS_BOOKS + " WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookId";
            using (var connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@username", username);
                    command.Parameters.AddWithValue("@bookId", bookId);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            result = new BookVO();
                            result.id = (string)reader[BOOK_ID];
                            readBookInfos(reader, result);
                        }
                    }
                }
            }

            return result;
        }

        private void updateUserBooksData(UserVO user)
        {
            string sql = "SELECT * FROM " + TABLE_USERS_BOOKS + " WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " in (";
            bool first = true;
            Dictionary<string,BookVO> tab=new Dictionary<string, BookVO>();
            List<string> ids = new List<string>();
            foreach (var book in user.books) {
                if (!first) { sql += ","; }
                sql += "@bookid" + ids.Count;
                ids.Add(book.id);
                first = false;
                // Dictionary.Add throws ArgumentException if user.books holds the same id twice.
                tab.Add(book.id,book);
            }
            // With an empty book list this writes "in ('')" instead of "in ()", so the SQL stays
            // syntactically valid.
            if (first) { sql += "''"; }
            sql += ")";
            using (var connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@username", user.username);
                    for (int i = 0; i < ids.Count; i++)
                    {
                        command.Parameters.AddWithValue("@bookid" + i, ids[i]);
                    }
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string id = (string) reader[BOOK_ID];
                            // Every returned id came from the IN list, so the key is present in
                            // tab.
                            BookVO book = tab[id];
                            readBookInfos(reader, book);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The reader must expose every column read below, which the SELECT * queries in this class
        /// provide. Otherwise the name indexer throws. The "as string" and "as long?" conversions
        /// turn DBNull into null. The two (long) casts need a non-NULL integer, which the DEFAULT 0
        /// on those columns supplies for rows inserted without a value. Each "== 1" turns the
        /// stored integer into a bool.
        /// </summary>
        private void readBookInfos(SQLiteDataReader reader, BookVO book)
        {
            book.expired_at = reader[BOOK_EXPIRATION_DATE] as string;
            book.url_local_cache = reader[BOOK_URL_LOCAL_CACHE] as string;
            book.number_downloads_limit = reader[BOOK_NUMBER_DOWNLOADS_LIMIT] as long?;
            book.number_downloads = reader[BOOK_NUMBER_DOWNLOADS] as long?;
            book.userbook_is_associated = (long)reader[BOOK_IS_ASSOCIATED] == 1;
            book.userbook_last_open_date=reader[BOOK_LAST_OPEN_DATE] as string;
            book.userbook_last_open_page = reader[BOOK_LAST_OPEN_PAGE] as string;
            book.number_copy_usb_limit= reader[BOOK_NUMBER_COPY_USB_LIMIT] as long?;
            book.number_copy_usb= reader[BOOK_NUMBER_COPY_USB] as long?;
            book.mode_offline= (long)reader[BOOK_MODE_OFFLINE] == 1;
            book.ean_source = reader[BOOK_EAN_SOURCE] as string;
        }

        /// <summary>
        /// Acts on dbHelper.currentUser's row. The flag goes into the SQL as a literal 1 or 0, and
        /// if no row matches, nothing changes.
        /// </summary>
        public void setBookAssociated(string bookId, bool value) {
            string sql = "UPDATE "+TABLE_USERS_BOOKS+" SET "+BOOK_IS_ASSOCIATED+(value?" = 1" : " = 0")+" WHERE "+
                USER_USERNAME + "= @username AND " + BOOK_ID + "= @bookid";
            using (var connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@username", dbHelper.currentUser.username);
                    command.Parameters.AddWithValue("@bookid", bookId);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Stores the page data together with the time of the change, for the current user only.
        /// </summary>
        public void setLastOpenPage(string pageData, string bookId)
        {
            string sql = "UPDATE " + TABLE_USERS_BOOKS + " SET " + BOOK_LAST_OPEN_PAGE + " = @pageData," +BOOK_LAST_OPEN_DATE+" = @date"+
                         " WHERE " +USER_USERNAME + "= @username AND " + BOOK_ID + "= @bookid";
            using (var connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@username", dbHelper.currentUser.username);
                    command.Parameters.AddWithValue("@bookid", bookId);
                    command.Parameters.AddWithValue("@pageData", pageData);
                    // Local time with its UTC offset, for example a time part followed by +02:00,
                    // in a form that Convert.ToDateTime can parse back.
                    string lastOpenDate = DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'sszzz");
                    command.Parameters.AddWithValue("@date", lastOpenDate);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the stored page text for the current user. It returns null when there is no row
        /// or the column is NULL.
        /// </summary>
        public string GetLastOpenPage(string bookId)
        {
            string result = null;
            string sql = "SELECT " + BOOK_LAST_OPEN_PAGE + " FROM " + TABLE_USERS_BOOKS + " WHERE " + BOOK_ID + " = @bookId AND "+
                         USER_USERNAME +" = @username";
            using (var connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@username", dbHelper.currentUser.username);
                    command.Parameters.AddWithValue("@bookId", bookId);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            object val = reader.GetValue(0);
                            if (val == System.DBNull.Value || val == null)
                            {
                                return null;
                            }
                            return reader.GetString(0);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Matches on book_id only, so the book's rows are removed for every user in the table.
        /// </summary>
        public void DeleteBook(string bookId)
        {
            string sql = "DELETE FROM " + TABLE_USERS_BOOKS + " WHERE book_id = @id";
            using (var connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@id", bookId);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Takes the username as an argument instead of using currentUser. It uses the same
        /// timestamp format that GetLastUserDataDate parses.
        /// </summary>
        public void SetLastUserDataDate(string username, string bookId)
        {
            string lastUserDataDate = DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'sszzz");
            string sql = "UPDATE " + TABLE_USERS_BOOKS + " SET " + BOOK_LAST_USER_DATA_DATE + " = @date" +
                          " WHERE " + USER_USERNAME + "= @username AND " + BOOK_ID + "= @bookid";
            using (var connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@username", username);
                    command.Parameters.AddWithValue("@bookid", bookId);
                    command.Parameters.AddWithValue("@date", lastUserDataDate);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue both when there is no row and when the date is NULL, so
        /// callers cannot tell these cases apart. Convert.ToDateTime parses with the current
        /// culture and converts the stored offset to local time.
        /// </summary>
        public DateTime GetLastUserDataDate(string username, string bookId)
        {
            string sql = "SELECT " + BOOK_LAST_USER_DATA_DATE + " FROM " + TABLE_USERS_BOOKS + " WHERE " + BOOK_ID + " = @bookId AND " +
                         USER_USERNAME + " = @username";
            using (var connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@username", username);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            object val = reader.GetValue(0);
                            if (val == System.DBNull.Value || val == null)
                            {
                                return DateTime.MinValue;
                            }
                            return Convert.ToDateTime(reader.GetString(0));
                        }
                    }
                }
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Copies one user's row for one book into the table that dbNamePrefix points to on the
        /// given connection. The prefix is joined directly in front of the table name. The copy
        /// mode decides what happens to the reading data: FromOtherToDB pulls the copy's values in
        /// first, while None blanks the reading position in the copy afterwards.
        /// </summary>
        public void CopyToDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId, DatabaseHelper.CopyUserData copyUserData)
        {
            string sql = "";
            //Si données usager provenance DB courante (ou wsk);       copyUserData == DatabaseHelper.CopyUserData.FromOtherToDB
            if (copyUserData == DatabaseHelper.CopyUserData.FromOtherToDB) {
                // With FromOtherToDB, the local row's last user data date, last open date and last
                // open page are first overwritten from the attached copy, when the copy holds a row. This runs before the row
                // is pushed back, so the copy receives its own reading position again and not the
                // local one.
                sql +=  "UPDATE " + TABLE_USERS_BOOKS + " SET " + BOOK_LAST_USER_DATA_DATE + " = (SELECT " + BOOK_LAST_USER_DATA_DATE +
                        " FROM " + dbNamePrefix + TABLE_USERS_BOOKS +" WHERE "+USER_USERNAME + " = @username AND " +
                        BOOK_ID + " = @bookId), " + BOOK_LAST_OPEN_DATE + " = (SELECT " +
                        BOOK_LAST_OPEN_DATE + " FROM " + dbNamePrefix+TABLE_USERS_BOOKS + " WHERE " + USER_USERNAME + " = @username AND " +
                        BOOK_ID + " = @bookId), " + BOOK_LAST_OPEN_PAGE + " = (SELECT " + BOOK_LAST_OPEN_PAGE + " FROM " +
                        dbNamePrefix + TABLE_USERS_BOOKS + " WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookId) WHERE " +  USER_USERNAME + " = @username"
                        + " AND " + BOOK_ID + " = @bookId AND EXISTS (SELECT 1 FROM " + dbNamePrefix + TABLE_USERS_BOOKS + " WHERE " +
                        USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookId); ";
            }
            // The statement-level OR REPLACE overrides the table's ON CONFLICT IGNORE, so an
            // existing target row for the pair is replaced instead of kept. SELECT * relies on
            // both tables having the same columns in the same order.
            sql += "INSERT OR REPLACE INTO "+dbNamePrefix+TABLE_USERS_BOOKS+" SELECT * FROM "+TABLE_USERS_BOOKS+" WHERE "+
                    USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookid;";
            //si seulement données de licence 
            if (copyUserData == DatabaseHelper.CopyUserData.None) {
                //i'efface les valeurs envoyées
                sql += "UPDATE " + dbNamePrefix + TABLE_USERS_BOOKS + " SET " + BOOK_LAST_OPEN_DATE + " = null, " +
                       BOOK_LAST_OPEN_PAGE + " = null WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookid;";
            }
            // The connection is neither opened nor disposed here, so it must already be open and
            // able to reach the prefixed database. The SQL text uses both @bookid and @bookId, and
            // both are bound to the same id.
            using (var command = new SQLiteCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@username", username);
                command.Parameters.AddWithValue("@bookid", bookId);
                command.Parameters.AddWithValue("@bookId", bookId);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads every row in this helper's database for sourceDBHelper's current user. For each
        /// row whose book is also in that user's in-memory list, it writes that book's mode_offline
        /// into this database. Rows without a matching book keep their stored flag.
        /// </summary>
        public void synchroUSBOfflineMode(DatabaseHelper sourceDBHelper)
        {
            // Récupération des livres de la base USB
            string sql = "SELECT * FROM " + TABLE_USERS_BOOKS + " WHERE " + USER_USERNAME + " = @username";
            List<BookVO> booksUSB = new List<BookVO>();
            using (var connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@username", sourceDBHelper.currentUser.username);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            BookVO book = new BookVO();
                            book.id = (string)reader[BOOK_ID];
                            readBookInfos(reader, book);
                            booksUSB.Add(book);
                        }
                    }
                }
            }

            //  Synchronisation de la table user_books
            foreach (BookVO usbBook in booksUSB)
            {
                // Find returns the first book with the same id, or null, in which case the row is
                // left unchanged.
                BookVO gbBook = sourceDBHelper.currentUser.books.Find(x => x.id.Equals(usbBook.id));
                if (gbBook != null) {
                    sql = "UPDATE " + TABLE_USERS_BOOKS + " SET " + BOOK_MODE_OFFLINE + " = @offline" +
                        " WHERE " + USER_USERNAME + "= @username AND " + BOOK_ID + "= @bookid";

                    using (var connection = new SQLiteConnection(dbHelper.connectionString))
                    {
                        connection.Open();
                        using (var command = new SQLiteCommand(sql, connection))
                        {
                            command.Parameters.AddWithValue("@username", sourceDBHelper.currentUser.username);
                            command.Parameters.AddWithValue("@bookid", gbBook.id);
                            // Only the offline flag of the in-memory book is written. The other
                            // values loaded from this database are not written back.
                            command.Parameters.AddWithValue("@offline", gbBook.mode_offline);
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
        }
    }
}
