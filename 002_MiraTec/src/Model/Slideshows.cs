/*
 * Stores slideshows in a local SQLite table, one row per slideshow id, scoped to a user and a
 * book, and converts them to and from JSON through SlideshowVO. Building the class creates the
 * table when it is missing, so the DatabaseHelper passed in must already have a usable
 * connectionString. Every save or update goes through WriteSlideshow: the primary key's ON
 * CONFLICT REPLACE clause turns a plain insert into an overwrite, and each write then refreshes
 * the helper's last user data date. Deleting either removes rows or flags them deleted, depending
 * on whether a row has a distant id, and then passes the same id to the helper's slides. CopyToDB
 * and CopyFromDB move one user's rows for one book between this table and a prefixed table over a
 * connection the caller supplies.
 */
using System;
using System.Text;
using System.Data.SQLite;
using Newtonsoft.Json;
using MiraTec.Model.VO;

namespace MiraTec.Model
{
    public class Slideshows
    {
        /// <summary>
        /// These names are concatenated into every query below, so renaming one changes the schema
        /// and all the SQL built from it.
        /// </summary>
        public const string TABLE_SLIDESHOWS = "slideshows";
        public const string SLIDESHOW_ID = "slideshow_id";
        const string SLIDESHOW_DISTANT_ID = "slideshow_distant_id";
        const string SLIDESHOW_DELETED = "slideshow_deleted";
        const string SLIDESHOW_NAME = "slideshow_name";
        const string SLIDESHOW_MODIFICATION_DATE = "slideshow_modified_at";
        const string USER_USERNAME = "user_username";
        const string BOOK_ID = "book_id";

        private DatabaseHelper dbHelper;

        /// <summary>
        /// Keeps the helper for its connection string, its slides and its date bookkeeping, then
        /// creates the table at once so later calls can assume it exists.
        /// </summary>
        public Slideshows(DatabaseHelper databaseHelper)
        {
            dbHelper = databaseHelper;
            CreateSchema();
        }

        //\_________________________________________________________________
        private void CreateSchema()
        {
            // The ON CONFLICT REPLACE on the id means that inserting an existing id deletes the
            // old row and writes the new one, which is how the update methods overwrite rows. The
            // CREATE only runs when the table is absent, so a column added here never reaches a
            // table that already exists.
            string query = "CREATE TABLE IF NOT EXISTS " + TABLE_SLIDESHOWS + " ("
                            + SLIDESHOW_ID + " TEXT PRIMARY KEY ON CONFLICT REPLACE,"
                            + SLIDESHOW_DISTANT_ID + " TEXT,"
                            + SLIDESHOW_DELETED + " INTEGER DEFAULT 0,"
                            + SLIDESHOW_NAME + " TEXT,"
                            + SLIDESHOW_MODIFICATION_DATE + " INTERGER,"
                            + USER_USERNAME + " TEXT NOT NULL REFERENCES users('" + USER_USERNAME + "'),"
                            + BOOK_ID + " TEXT NOT NULL REFERENCES books('" + BOOK_ID + "'))";
            // Safe to repeat on every construction because of IF NOT EXISTS.
            dbHelper.ExecuteNonQuery(query);
        }

        public string SaveSlideShow(string json, string username, string bookId)
        {
            // Any id already in the JSON is discarded, so this call always creates a new row and
            // never overwrites one.
            var slideshow = JsonConvert.DeserializeObject<SlideshowVO>(json);
            // For username "u1" and book "b1" the id becomes "u1_b1_" followed by a fresh Guid, so
            // it is unique even across repeated saves.
            slideshow.id = username + "_" + bookId + "_" + Guid.NewGuid();
            // Unlike the overload below, this one returns the saved slideshow as JSON, including
            // its new id.
            return WriteSlideshow(slideshow, username, bookId);
        }

        public string SaveSlideShow(SlideshowVO slideshow, string username, string bookId)
        {
            // Sets the id on the caller's object, so the caller's instance carries the generated
            // id after the call.
            slideshow.id = username + "_" + bookId + "_" + Guid.NewGuid();
            WriteSlideshow(slideshow, username, bookId);
            return slideshow.id;
        }

        public string UpdateSlideShow(string json, string slideshowId, string username, string bookId)
        {
            // The row is rebuilt from the JSON alone, so any field the JSON leaves out is written
            // as null or its default.
            var slideshow = JsonConvert.DeserializeObject<SlideshowVO>(json);
            slideshow.id = slideshowId;
            // The distant id is read back from the stored row because the incoming JSON is not
            // relied on for it. Without this step the replace would clear the link to the distant
            // copy.
            slideshow.distantId = GetDistantId(slideshowId);
            return WriteSlideshow(slideshow, username, bookId);
        }

        public string UpdateSlideShow(SlideshowVO slideshow, string slideshowId, string username, string bookId)
        {
            // This overload does not look up the stored distant id; the row keeps whatever
            // distantId the passed object holds.
            slideshow.id = slideshowId;
            return WriteSlideshow(slideshow, username, bookId);
        }

        private string WriteSlideshow(SlideshowVO slideshow, string username, string bookId)
        {
            // The deleted column is left out of the insert, so the column default applies. When an
            // existing id is replaced, the row comes back with deleted = 0.
            var query = "INSERT INTO " + TABLE_SLIDESHOWS 
                        + " (" + SLIDESHOW_ID + "," + SLIDESHOW_DISTANT_ID + "," + SLIDESHOW_NAME + "," + SLIDESHOW_MODIFICATION_DATE + "," + USER_USERNAME + "," + BOOK_ID + ")"
                        + " VALUES (@id,@distantId,@name,@modificationDate,@username,@bookId);";
            // Each call opens its own short-lived connection and disposes it, rather than sharing
            // one with the other methods.
            using(var cnx = new SQLiteConnection(dbHelper.connectionString))
            {
                cnx.Open();
                using(var command = new SQLiteCommand(query, cnx))
                {
                    command.Parameters.AddWithValue("@id", slideshow.id);
                    command.Parameters.AddWithValue("@distantId", slideshow.distantId);
                    command.Parameters.AddWithValue("@name", slideshow.name);
                    command.Parameters.AddWithValue("@modificationDate", slideshow.modificationDate);
                    command.Parameters.AddWithValue("@username", username);
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.ExecuteNonQuery();
                }
            }
            // Runs only after the insert succeeded; an exception from ExecuteNonQuery skips both
            // this and the return.
            dbHelper.UpdateLastUserDataDate(username, bookId);
            return JsonConvert.SerializeObject(slideshow);
        }

        //\_______________________________________________________________________________________
        public SlideshowVO LoadSlideshowVO(string username, string bookId, string slideshowId)
        {
            SlideshowVO slideshow = null;
            // The match requires the user and the book as well as the id, so an id belonging to
            // another user or book yields null.
            var query = "SELECT * FROM " + TABLE_SLIDESHOWS + " WHERE " + BOOK_ID + " = @bookId AND " + SLIDESHOW_ID + " = @slideshowId AND " + USER_USERNAME + " = @username";
            using (var cnx = new SQLiteConnection(dbHelper.connectionString))
            {
                cnx.Open();
                using (var command = new SQLiteCommand(query, cnx))
                {
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@slideshowId", slideshowId);
                    command.Parameters.AddWithValue("@username", username);
                    using (var reader = command.ExecuteReader())
                    {
                        // Only the first matching row is read (see the break). When nothing
                        // matches the loop never runs and null is returned.
                        while (reader.Read())
                        {
                            slideshow = new SlideshowVO();
                            slideshow.id = reader[SLIDESHOW_ID] as string;
                            slideshow.distantId = reader[SLIDESHOW_DISTANT_ID] as string;
                            // Any stored value other than 1 reads as not deleted. The Int64 casts
                            // here and below require these columns to hold integers.
                            slideshow.deleted = (Int64)reader[SLIDESHOW_DELETED] == 1 ? true : false;
                            slideshow.name = reader[SLIDESHOW_NAME] as string;
                            slideshow.modificationDate = (Int64)reader[SLIDESHOW_MODIFICATION_DATE];
                            break;
                        }
                    }
                }
            }
            return slideshow;
        }

        //\_______________________________________________________________________________________
        public SlideshowsVO LoadSlideshowsVO(string username, string bookId, bool loadDeleted)
        {
            // An empty list is returned, not null, when the user has no slideshows for the book.
            SlideshowsVO slideshowsVO = new SlideshowsVO();
            var query = "SELECT * FROM " + TABLE_SLIDESHOWS + " WHERE " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";
            // With loadDeleted false, rows flagged deleted are filtered out. With true, they are
            // returned together with the others.
            if (!loadDeleted)
            {
                query += " AND " + SLIDESHOW_DELETED + " = 0";
            }
            using(var cnx = new SQLiteConnection(dbHelper.connectionString))
            {
                cnx.Open();
                using(var command = new SQLiteCommand(query, cnx))
                {
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@username", username);
                    using(var reader = command.ExecuteReader())
                    {
                        while(reader.Read())
                        {
                            var slideshow = new SlideshowVO();
                            slideshow.id = reader[SLIDESHOW_ID] as string;
                            slideshow.distantId = reader[SLIDESHOW_DISTANT_ID] as string;
                            slideshow.deleted = (Int64)reader[SLIDESHOW_DELETED] == 1 ? true : false;
                            slideshow.name = reader[SLIDESHOW_NAME] as string;
                            slideshow.modificationDate = (Int64)reader[SLIDESHOW_MODIFICATION_DATE];
                            slideshowsVO.slideshows.Add(slideshow);
                        }
                    }
                }
            }
            return slideshowsVO;
        }

        //\_______________________________________________________________________________________
        public string LoadSlideshows(string username, string bookId, bool loadDeleted)
        {
            // Serialising the result of LoadSlideshowsVO always gives an object, even when no
            // slideshows match.
            return JsonConvert.SerializeObject(LoadSlideshowsVO(username, bookId, loadDeleted));
        }

        //\_________________________________________________________________
        public string LoadSlideshow(string username, string bookId, string slideshowId)
        {
            // When no slideshow matches, the VO is null and this returns the JSON text null.
            return JsonConvert.SerializeObject(LoadSlideshowVO(username, bookId, slideshowId));
        }

        //\_________________________________________________________________
        public void DeleteSlideshows(string slideshowId, string username, string bookId, string usersDataRootFolder, bool markOnlyAsDeleted)
        {
            // The query is built in pieces; each branch leaves it ending in "AND " so the book and
            // user clause appended at the end completes it.
            string query = "DELETE FROM " + TABLE_SLIDESHOWS + " WHERE ";
            //\ If the slideshowId is specified, delete only the slideshow with the same id
            if (slideshowId != null)
            {
                query += SLIDESHOW_ID + " = @id AND ";
            }
            //\ Else delete them all
            bool slideshowHasDistantId = false;
            if (slideshowId != null)
            {
                // A distant id decides between flagging and removing. With markOnlyAsDeleted, a
                // slideshow with a distant id is flagged and given a new modification date, while
                // one without a distant id is deleted outright.
                slideshowHasDistantId = GetDistantId(slideshowId) != null;
                if (markOnlyAsDeleted && slideshowHasDistantId)
                {
                    query = "UPDATE " + TABLE_SLIDESHOWS + " SET " + SLIDESHOW_DELETED + " = 1," + SLIDESHOW_MODIFICATION_DATE + " = @modificationDate WHERE " + SLIDESHOW_ID + " = @id AND ";
                }
            }
            else if (markOnlyAsDeleted)
            {
                // When only marking, those with a distant id are flagged and the local-only ones
                // removed.
                slideshowHasDistantId = true;
                // Two statements run in one command, deleting the local-only rows and flagging the
                // others; both reuse the same book and user parameters.
                query = "DELETE FROM " + TABLE_SLIDESHOWS + " WHERE " + SLIDESHOW_DISTANT_ID + " IS NULL AND " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username; "
                    + "UPDATE " + TABLE_SLIDESHOWS + " SET " + SLIDESHOW_DELETED + " = 1," + SLIDESHOW_MODIFICATION_DATE + " = @modificationDate WHERE " + SLIDESHOW_DISTANT_ID + " IS NOT NULL AND ";
            }
            // Every variant is limited to one user's rows for one book. With a null id and no
            // marking, this deletes all of that user's slideshows for the book.
            query += BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";
            using(var cnx = new SQLiteConnection(dbHelper.connectionString))
            {
                cnx.Open();
                using(var command = new SQLiteCommand(query, cnx))
                {
                    // @id is bound even when slideshowId is null; it is only referenced when an id
                    // was given.
                    command.Parameters.AddWithValue("@id", slideshowId);
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@username", username);
                    if (markOnlyAsDeleted && slideshowHasDistantId)
                    {
                        // Milliseconds since 1970-01-01 UTC, rounded down. It is bound only on the
                        // branches whose SQL contains @modificationDate.
                        command.Parameters.AddWithValue("@modificationDate", Math.Floor(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds));
                    }
                    command.ExecuteNonQuery();
                }
            }
            // Passes the same id (null when all slideshows were targeted) along with the user data
            // root folder, after the rows have been changed.
            dbHelper.slides.DeleteSlides(slideshowId, username, bookId, usersDataRootFolder);
            dbHelper.UpdateLastUserDataDate(username, bookId);
        }

        //\_______________________________________________________________________________________
        private string GetDistantId(string slideshowId)
        {
            // The lookup uses the id alone, without the user or the book, which is sufficient
            // because the id is the primary key.
            var query = "SELECT " + SLIDESHOW_DISTANT_ID + " FROM " + TABLE_SLIDESHOWS + " WHERE " + SLIDESHOW_ID + " = @id";

            using (var cnx = new SQLiteConnection(dbHelper.connectionString))
            {
                cnx.Open();
                using (var command = new SQLiteCommand(query, cnx))
                {
                    command.Parameters.AddWithValue("@id", slideshowId);
                    using (var reader = command.ExecuteReader())
                    {
                        while(reader.Read())
                        {
                            var distantId = reader.GetValue(0);
                            // A NULL column comes back as DBNull, so this returns null both for a
                            // missing row and for a row without a distant id.
                            if(distantId != DBNull.Value && distantId != null)
                            {
                                return reader.GetString(0);
                            }
                        }
                    }
                }
            }
            return null;
        }

        //\_______________________________________________________________________________________
        public void UpdateModificationDate(string slideshowId, string username, string bookId, Int64 modificationDate )
        {
            // Only the date changes; no user data date is refreshed here, unlike WriteSlideshow
            // and DeleteSlideshows.
            var query = "UPDATE " + TABLE_SLIDESHOWS + " SET " + SLIDESHOW_MODIFICATION_DATE + " = @modificationDate WHERE "
                                            + SLIDESHOW_ID + " = @id AND "
                                            + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

            using (var cnx = new SQLiteConnection(dbHelper.connectionString))
            {
                cnx.Open();
                using (var command = new SQLiteCommand(query, cnx))
                {
                    command.Parameters.AddWithValue("@id", slideshowId);
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@username", username);
                    // The value is stored as given, with no check that it is later than the
                    // current one.
                    command.Parameters.AddWithValue("@modificationDate", modificationDate);
                    command.ExecuteNonQuery();
                }
            }
        }

        //\_______________________________________________________________________________________
        public void CopyToDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId)
        {
            // The prefix is placed directly before the table name, so it must include any
            // separator it needs. SELECT * relies on both tables having the same columns in the
            // same order.
            using (var command = new SQLiteCommand("INSERT INTO " + dbNamePrefix + TABLE_SLIDESHOWS + " SELECT * FROM " + TABLE_SLIDESHOWS + " WHERE " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username", connection))
            {
                command.Parameters.AddWithValue("@bookId", bookId);
                command.Parameters.AddWithValue("@username", username);
                command.ExecuteNonQuery();
            }
        }

        //\_______________________________________________________________________________________
        public void CopyFromDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId)
        {
            // INSERT OR REPLACE overwrites rows in the local table that share an id with the
            // copied ones, so the prefixed data wins.
            using (var command = new SQLiteCommand("INSERT OR REPLACE INTO " + TABLE_SLIDESHOWS + " SELECT * FROM " + dbNamePrefix + TABLE_SLIDESHOWS + " WHERE " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username", connection))
            {
                command.Parameters.AddWithValue("@bookId", bookId);
                command.Parameters.AddWithValue("@username", username);
                command.ExecuteNonQuery();
            }
        }

        //\_______________________________________________________________________________________
        public long GetLastUserDataTimestamp(string username, string bookId)
        {
            // MAX over no rows still returns one row holding NULL, which the check below turns
            // into 0.
            string query = "SELECT MAX(" + SLIDESHOW_MODIFICATION_DATE + ") FROM " + TABLE_SLIDESHOWS
                        + " WHERE " + USER_USERNAME + " = @username"
                        + " AND " + BOOK_ID + " = @bookId";

            using (var cnx = new SQLiteConnection(dbHelper.connectionString))
            {
                cnx.Open();
                using (var command = new SQLiteCommand(query, cnx))
                {
                    command.Parameters.AddWithValue("@username", username);
                    command.Parameters.AddWithValue("@bookId", bookId);
                    using (var reader = command.ExecuteReader())
                    {
                        while(reader.Read())
                        {
                            var modificationDate = reader.GetValue(0);
                            if(modificationDate != DBNull.Value && modificationDate != null)
                            {
                                // The value is assumed to be stored as an integer, matching the
                                // millisecond dates written elsewhere.
                                return reader.GetInt64(0);
                            }
                        }
                    }
                }
            }
            return 0;
        }
    }
}
