/*
 * Stores a user's slideshows for a book in the SQLite table slideshows and returns them either as
 * SlideshowVO objects or as JSON made with Newtonsoft.Json. Most methods open their own connection
 * from the shared DatabaseHelper. The two copy methods instead run on a connection the caller
 * supplies. Saves and updates both end in one INSERT whose primary key replaces any existing row
 * with the same id. Saves, updates and deletes then refresh the book's last user data date through
 * the helper. Deletion either removes rows or, for slideshows that carry a distant id, marks them
 * deleted with a new modification time, and then removes the matching slides.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Data.SQLite;
using MiraTec.Model.VO;

namespace MiraTec.Model
{
    public class Slideshows
    {
        public const string TABLE_SLIDESHOWS = "slideshows";

        public const string SLIDESHOW_ID = "slideshow_id";
        private const string SLIDESHOW_DISTANT_ID = "slideshow_distant_id";
        private const string SLIDESHOW_DELETED = "slideshow_deleted";
        private const string SLIDESHOW_NAME = "slideshow_name";
        private const string SLIDESHOW_MODIFICATION_DATE = "slideshow_modified_at";
        private const string USER_USERNAME = "user_username";
        private const string BOOK_ID = "book_id";

        /// <summary>
        /// Shared helper that supplies the connection string, the users and books table names, the
        /// slides store and the last user data date update.
        /// </summary>
        private DatabaseHelper dbHelper;

        public Slideshows(DatabaseHelper databaseHelper)
        {
            dbHelper = databaseHelper;
            // The table is created on construction, so every later query finds it. An existing
            // table is left as it is.
            CreateSchema();
        }
        /// <summary>
        /// CREATION DES TABLES
        /// </summary>
        private void CreateSchema()
        {
            // ON CONFLICT REPLACE on the primary key makes an INSERT with an existing id delete
            // the old row and insert the new one, which is how updates are written. Username and
            // book id may not be NULL, and deleted starts at 0.
            string create = "CREATE TABLE IF NOT EXISTS " + TABLE_SLIDESHOWS + "(" + SLIDESHOW_ID + " TEXT PRIMARY KEY ON CONFLICT REPLACE," + SLIDESHOW_DISTANT_ID + " TEXT," + SLIDESHOW_DELETED + " INTEGER DEFAULT 0," + SLIDESHOW_NAME + " TEXT," + SLIDESHOW_MODIFICATION_DATE + " INTERGER," + USER_USERNAME + " TEXT NOT NULL REFERENCES " + DatabaseHelper.TABLE_USERS + "('" + DatabaseHelper.USER_USERNAME + "')," + BOOK_ID + " TEXT NOT NULL REFERENCES " + DatabaseHelper.TABLE_BOOKS + "('" + DatabaseHelper.BOOK_ID + "'))";
            dbHelper.ExecuteNonQuery(create);
        }

        /// <summary>
        /// Save
        /// </summary>
        public string SaveSlideShow(string json, string username, string bookId)
        {
            SlideshowVO slideShow = JsonConvert.DeserializeObject<SlideshowVO>(json);
            // Ids are username, book id and a new GUID joined by underscores, for example "u1_b7_"
            // followed by the GUID, so every save makes a new row.
            slideShow.id = username + "_" + bookId + "_" + Guid.NewGuid().ToString();

            // This overload returns the slideshow serialized as JSON, including its new id.
            return WriteSlideshow(slideShow, username, bookId);
        }
        /// <summary>
        /// This overload sets the id on the caller's object and returns only the id.
        /// </summary>
        public string SaveSlideShow(SlideshowVO slideshow, string username, string bookId)
        {
            slideshow.id = username + "_" + bookId + "_" + Guid.NewGuid().ToString();

            WriteSlideshow(slideshow, username, bookId);

            return slideshow.id;
        }

        /// <summary>
        /// Update
        /// </summary>
        public string UpdateSlideShow(string json, string slideshowId, string username, string bookId)
        {
            SlideshowVO slideShow = JsonConvert.DeserializeObject<SlideshowVO>(json);
            slideShow.id = slideshowId;
            // The stored distant id overrides any value in the JSON, so the replacing row keeps
            // its link. An id not in the table gives null.
            slideShow.distantId = GetDistantId(slideshowId);

            return WriteSlideshow(slideShow, username, bookId);
        }

        public string UpdateSlideShow(SlideshowVO slideshow, string slideshowId, string username, string bookId)
        {
            // Unlike the JSON overload, this keeps whatever distantId the caller's object holds.
            slideshow.id = slideshowId;

            return WriteSlideshow(slideshow, username, bookId);
        }

        /// <summary>
        /// Write
        /// </summary>
        private string WriteSlideshow(SlideshowVO slideshow, string username, string bookId)
        {
            // The deleted column is not in the list, so a replacing row takes the default 0.
            // Writing a slideshow that was marked deleted therefore clears the mark.
            var req = "INSERT INTO " + TABLE_SLIDESHOWS + " (" + SLIDESHOW_ID + "," + SLIDESHOW_DISTANT_ID + "," + SLIDESHOW_NAME + "," + SLIDESHOW_MODIFICATION_DATE + "," + USER_USERNAME + "," + BOOK_ID + ") ";

            req += "VALUES (@id,@distantId,@name,@modificationDate,@username,@bookId);";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    cmd.Parameters.AddWithValue("@id", slideshow.id);
                    cmd.Parameters.AddWithValue("@distantId", slideshow.distantId);
                    cmd.Parameters.AddWithValue("@name", slideshow.name);
                    cmd.Parameters.AddWithValue("@modificationDate", slideshow.modificationDate);
                    cmd.Parameters.AddWithValue("@username", username);
                    cmd.Parameters.AddWithValue("@bookId", bookId);

                    cmd.ExecuteNonQuery();
                }
            }

            // Runs after the row is written and before the JSON is returned.
            dbHelper.UpdateLastUserDataDate(username, bookId);

            return JsonConvert.SerializeObject(slideshow);
        }

        /// <summary>
        /// Load
        /// </summary>
        public SlideshowsVO LoadSlideshowsVO(string username, string bookId, bool loadDeleted)
        {
            SlideshowsVO listVO = new SlideshowsVO();

            string req = "SELECT * FROM " + TABLE_SLIDESHOWS + " WHERE " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";
            // With loadDeleted true, rows marked deleted are returned too, with deleted set to
            // true.
            if (! loadDeleted)
            {
                req += " AND " + SLIDESHOW_DELETED + " = 0";
            }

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
                            SlideshowVO slideshowVO = new SlideshowVO();
                            slideshowVO.id = r[SLIDESHOW_ID] as string;
                            slideshowVO.distantId = r[SLIDESHOW_DISTANT_ID] as string;
                            // The casts expect integer values in these columns, because a cast to
                            // long does not accept DBNull. A stored 1 means deleted; any other
                            // value means not deleted.
                            slideshowVO.deleted = (long)r[SLIDESHOW_DELETED] == 1;
                            slideshowVO.name = r[SLIDESHOW_NAME] as string;
                            slideshowVO.modificationDate = (long)r[SLIDESHOW_MODIFICATION_DATE];
                            listVO.slideshows.Add(slideshowVO);
                        }
                    }
                }
            }

            // Empty list when the user has no slideshows for the book. Rows come in no defined
            // order.
            return listVO;
        }

        public string LoadSlideshows(string username, string bookId, bool loadDeleted)
        {
            SlideshowsVO listVO = LoadSlideshowsVO(username, bookId, loadDeleted);

            return JsonConvert.SerializeObject(listVO);
        }

        /// <summary>
        /// Delete
        /// </summary>
        public void DeleteSlideshows(string slideshowId, string username, string bookId, string usersDataRootFolder, bool markOnlyAsDeleted)
        {
            // With a null slideshow id, the statement has no id filter and, unless only marking as
            // deleted, removes every slideshow of this user and book.
            string req = "DELETE FROM " + TABLE_SLIDESHOWS + " WHERE ";

            if (slideshowId != null)
            {
                req += SLIDESHOW_ID + " = @id AND ";
            }

            bool isSlideShowDistant = false;
            // With an id and markOnlyAsDeleted, a slideshow that has a distant id is only flagged
            // by an UPDATE; a purely local one is still deleted. With a null id and
            // markOnlyAsDeleted, local-only rows of the user and book are deleted and the rest are
            // flagged.
            if (slideshowId != null)
            {
                isSlideShowDistant = GetDistantId(slideshowId) != null;

                if (markOnlyAsDeleted)
                {
                    if (isSlideShowDistant)
                    {
                        req = "UPDATE " + TABLE_SLIDESHOWS + " SET " + SLIDESHOW_DELETED + " = 1," + SLIDESHOW_MODIFICATION_DATE + " = @modificationDate WHERE " + SLIDESHOW_ID + " = @id AND ";
                    }
                }
            }
            else if (markOnlyAsDeleted)
            {
                isSlideShowDistant = true;
                req = "DELETE FROM " + TABLE_SLIDESHOWS + " WHERE " + SLIDESHOW_DISTANT_ID + " IS NULL AND " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username; "
                    + "UPDATE " + TABLE_SLIDESHOWS + " SET " + SLIDESHOW_DELETED + " = 1," + SLIDESHOW_MODIFICATION_DATE + " = @modificationDate WHERE " + SLIDESHOW_DISTANT_ID + " IS NOT NULL AND ";
            }

            // Every variant so far ends in "AND", and this user and book filter completes it.
            req += BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    // @id is bound even when null or absent from the statement. SQLite ignores
                    // unused parameters here.
                    cmd.Parameters.AddWithValue("@id", slideshowId);
                    cmd.Parameters.AddWithValue("@bookId", bookId);
                    cmd.Parameters.AddWithValue("@username", username);

                    if (markOnlyAsDeleted)
                    {
                        if (isSlideShowDistant)
                        {
                            // Milliseconds since the Unix epoch in UTC, floored; for example 1.5
                            // seconds after the epoch gives 1500. The value is bound only when the
                            // statement contains an UPDATE that uses it.
                            cmd.Parameters.AddWithValue("@modificationDate", Math.Floor(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds));
                        }
                    }

                    cmd.ExecuteNonQuery();
                }
            }

            // Slides are removed even when the slideshow rows were only flagged. A null id is
            // passed on unchanged.
            dbHelper.slides.DeleteSlides(slideshowId, username, bookId, usersDataRootFolder);
            dbHelper.UpdateLastUserDataDate(username, bookId);
        }

        /// <summary>
        /// Returns the distant id of the first row with that id that has a non-NULL value. Returns
        /// null when no row matches or the column is NULL.
        /// </summary>
        private string GetDistantId(string slideshowId)
        {
            string req = "SELECT " + SLIDESHOW_DISTANT_ID + " FROM " + TABLE_SLIDESHOWS + " WHERE " + SLIDESHOW_ID + " = @id";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    cmd.Parameters.AddWithValue("@id", slideshowId);

                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            var donnee = r.GetValue(0);
                            if (donnee != DBNull.Value && donnee != null)
                            {
                                return r.GetString(0);
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Changes nothing unless id, book and user all match. Unlike the write paths, it does not
        /// touch the last user data date.
        /// </summary>
        public void UpdateModificationDate(string slideshowId, string username, string bookId, long modificationDate)
        {
            var req = "UPDATE " + TABLE_SLIDESHOWS + " SET " + SLIDESHOW_MODIFICATION_DATE + " = @modificationDate WHERE " + SLIDESHOW_ID + " = @id AND " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    cmd.Parameters.AddWithValue("@id", slideshowId);
                    cmd.Parameters.AddWithValue("@bookId", bookId);
                    cmd.Parameters.AddWithValue("@username", username);
                    cmd.Parameters.AddWithValue("@modificationDate", modificationDate);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The caller owns the connection, which is neither opened nor disposed here. The prefix is
        /// placed directly before the table name, so it must carry its own separator, as in a
        /// schema name followed by a dot. SELECT * requires both tables to have the same column
        /// order.
        /// </summary>
        public void CopyToDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId)
        {
            var req = "INSERT INTO " + dbNamePrefix + "slideshows SELECT * FROM slideshows WHERE " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

            using (SQLiteCommand cmd2 = new SQLiteCommand(req, connection))
            {
                cmd2.Parameters.AddWithValue("@bookId", bookId);
                cmd2.Parameters.AddWithValue("@username", username);

                cmd2.ExecuteNonQuery();
            }
        }

        public void CopyFromDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId)
        {
            // OR REPLACE lets copied rows overwrite local rows that have the same slideshow id.
            var req = "INSERT OR REPLACE INTO slideshows SELECT * FROM " + dbNamePrefix + "slideshows WHERE " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

            using (SQLiteCommand cmd = new SQLiteCommand(req, connection))
            {
                cmd.Parameters.AddWithValue("@bookId", bookId);
                cmd.Parameters.AddWithValue("@username", username);

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// MAX yields NULL when the user has no slideshows for the book, and that case returns 0.
        /// </summary>
        public long GetLastUserDataTimestamp(string username, string bookId)
        {
            string req = "SELECT MAX(" + SLIDESHOW_MODIFICATION_DATE + ") FROM " + TABLE_SLIDESHOWS + " WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookId";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(req, conn))
                {
                    cmd.Parameters.AddWithValue("@username", username);
                    cmd.Parameters.AddWithValue("@bookId", bookId);

                    using (SQLiteDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            var donnee = r.GetValue(0);
                            if (donnee != DBNull.Value && donnee != null)
                            {
                                return r.GetInt64(0);
                            }
                        }
                    }
                }
            }

            return 0;
        }

    }
}
