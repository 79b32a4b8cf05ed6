/*
 * Keeps the slides of a user's slideshows for a book in a SQLite table, together with the file
 * each slide may point to. Saving and updating both go through WriteSlide. It copies a newly
 * chosen file into the users data folder, stores only its bare name, and writes the row as an
 * insert followed by an update; SaveSlide then sets the order through UpdateSlideOrder. Deleting
 * either removes the row or, for a slide that has a distant id, only marks it deleted and stamps a
 * date; both paths remove the stored file and the slide's annotations. Changes also push dates to
 * the user data record and the slideshow through dbHelper. The copy methods move rows and files
 * between this table and a prefixed table on the caller's connection, renaming files that would
 * collide.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using MiraTec.Model;
using MiraTec.Model.VO;
using Newtonsoft.Json;
using System.IO;

namespace MiraTec.Model
{
    public class Slides
    {
        #region Constants

        private const string TABLE_SLIDES = "slides";
        private const string SLIDE_ID = "slide_id";
        /// <summary>
        /// A non-null distant id decides, in DeleteSlide, whether a slide is only marked deleted
        /// instead of removed.
        /// </summary>
        private const string SLIDE_DISTANT_ID = "slide_distant_id";
        /// <summary>
        /// Stored as 0 or 1; LoadSlidesVO reads it as a long and compares it with 1.
        /// </summary>
        private const string SLIDE_DELETED = "slide_deleted";
        private const string SLIDE_NAME = "slide_name";
        private const string SLIDE_TYPE = "slide_type";
        private const string SLIDE_SUBTYPE = "slide_subtype";
        private const string SLIDE_ARTICLE_TYPE = "slide_article_type";
        private const string SLIDE_IDREF = "slide_idref";
        private const string SLIDE_URL = "slide_url";
        /// <summary>
        /// Holds a bare file name resolved against the users data folder, not a full path, once
        /// WriteSlide has copied the file.
        /// </summary>
        private const string SLIDE_FILENAME = "slide_filename";
        /// <summary>
        /// Starts at 1 under ReorderSlides, and new slides get one more than the slideshow's
        /// current maximum.
        /// </summary>
        private const string SLIDE_ORDER = "slide_order";
        private const string SLIDESHOW_ID = "slideshow_id";
        private const string USER_USERNAME = "user_username";
        private const string BOOK_ID = "book_id";

        /**MAJ : On rajoute cet attribut pour savoir si la slide a été modifié (ajouté, retiré, changé de position) 
         **pour utiliser lors de la mise en ligne */
        private const string SLIDE_MODIFICATION_DATE = "slide_modified_at";

        #endregion

        #region Fields

        /// <summary>
        /// Supplies the connection string, previousVersion for migration, the slideshows and
        /// annotations helpers, and UpdateLastUserDataDate.
        /// </summary>
        private DatabaseHelper dbHelper;

        #endregion

        #region Constructors

        public Slides(DatabaseHelper databaseHelper)
        {
            this.dbHelper = databaseHelper;
            // The table must exist before any other method runs, so the schema is created during
            // construction.
            this.CreateSchema();
        }

        #endregion

        #region Methods

        private void CreateSchema()
        {
            string tableCreationQuery;
            // PRIMARY KEY ON CONFLICT IGNORE makes an INSERT of an existing slide id do nothing
            // without raising an error. WriteSlide depends on this to use insert-then-update as an
            // upsert.
            tableCreationQuery = "CREATE TABLE IF NOT EXISTS " + TABLE_SLIDES
                        + " ("
                        + SLIDE_ID + " TEXT NOT NULL PRIMARY KEY ON CONFLICT IGNORE,"
                        + SLIDE_DISTANT_ID + " TEXT,"
                        + SLIDE_DELETED + " INTEGER DEFAULT 0,"
                        + SLIDE_NAME + " TEXT,"
                        + SLIDE_TYPE + " TEXT,"
                        + SLIDE_SUBTYPE + " TEXT,"
                        + SLIDE_ARTICLE_TYPE + " TEXT,"
                        + SLIDE_IDREF + " TEXT,"
                        + SLIDE_URL + " TEXT,"
                        + SLIDE_FILENAME + " TEXT,"
                        + SLIDE_ORDER + " INTEGER DEFAULT 0,"
                        + SLIDESHOW_ID + " TEXT NOT NULL REFERENCES " + DatabaseHelper.TABLE_SLIDESHOWS + "('" + SLIDESHOW_ID + "'),"
                        + USER_USERNAME + " TEXT NOT NULL REFERENCES " + DatabaseHelper.TABLE_USERS + "('" + USER_USERNAME + "'),"
                        + BOOK_ID + " TEXT NOT NULL REFERENCES " + DatabaseHelper.TABLE_BOOKS + "('" + BOOK_ID + "'),"
                        + SLIDE_MODIFICATION_DATE + " INTEGER DEFAULT 0"
                        + ")";
            dbHelper.ExecuteNonQuery(tableCreationQuery);

            #region Migration to v2.0 changes
            // CREATE TABLE IF NOT EXISTS does not change a table that is already there, so
            // databases carried over from a version below this threshold get the modification date
            // column added here. A fresh database (previousVersion 0) already has it from the
            // CREATE.
            if (dbHelper.previousVersion > 0 && dbHelper.previousVersion < 2001000)
            {
                tableCreationQuery = "ALTER TABLE " + TABLE_SLIDES
                            + " ADD COLUMN " + SLIDE_MODIFICATION_DATE + " INTEGER DEFAULT 0";
                dbHelper.ExecuteNonQuery(tableCreationQuery);
            }
            #endregion
        }

        /// <summary>
        /// With no order given, the slide is placed after the others in its slideshow, using MAX +
        /// 1. The slide's own row is already stored with order 0, so a slideshow whose slides are
        /// numbered 1 to 3 gives the new slide 4, and a slideshow holding only this slide gives 1.
        /// The read and the update use separate connections.
        /// </summary>
        private void UpdateSlideOrder(string slideshowId, string slideId, int? newOrder)
        {
            int slideOrder = 0;
            string query;

            // Set the slide order to the maximum od the slideshow
            if(!newOrder.HasValue)
            {
                query = "SELECT MAX(" + SLIDE_ORDER + ") FROM " + TABLE_SLIDES
                            + " WHERE " + SLIDESHOW_ID + " = @slideshowId";
                using (SQLiteConnection connectionMax = new SQLiteConnection(dbHelper.connectionString))
                {
                    connectionMax.Open();
                    using (SQLiteCommand commandMax = new SQLiteCommand(query, connectionMax))
                    {
                        commandMax.Parameters.AddWithValue("@slideshowId", slideshowId);
                        using (SQLiteDataReader readerMax = commandMax.ExecuteReader())
                        {
                            while(readerMax.Read())
                            {
                                var test = readerMax.GetValue(0);
                                // MAX returns NULL when no row matches the slideshow, and in that
                                // case the order stays 0.
                                if(test != DBNull.Value && test != null)
                                {
                                    slideOrder = 1 + readerMax.GetInt32(0);
                                }
                            }
                        }
                    }
                }
            }
            else
            { 
                // Set the slide order to the given value
                slideOrder = newOrder.Value;
            }

            // The update matches on slide id alone, so nothing changes if the row has not been
            // written yet.
            query = "UPDATE " + TABLE_SLIDES + " SET " + SLIDE_ORDER + " = @order WHERE " + SLIDE_ID + " = @id";
            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@id", slideId);
                    command.Parameters.AddWithValue("@order", slideOrder);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Any id in the JSON is replaced by a new one built from the username, the book id and a
        /// fresh GUID. The returned JSON shows the slide as WriteSlide stored it, with a copied
        /// file reduced to its bare name.
        /// </summary>
        public string SaveSlide(string json, string slideshowId, string username, string bookId)
        {
            var slide = JsonConvert.DeserializeObject<SlideVO>(json);
            slide.id = username + "_" + bookId + "_" + Guid.NewGuid().ToString();
            string serializedSlide = WriteSlide(slide, slideshowId, username, bookId);

            // The UPDATE in UpdateSlideOrder needs the row that WriteSlide inserts; called
            // earlier, it would match nothing and leave the order at 0.
            UpdateSlideOrder(slideshowId, slide.id, null); // Must be after WriteSlide
            return serializedSlide;
        }

        /// <summary>
        /// Same flow as the JSON overload, but it changes the caller's object (its id, and its
        /// filepath if a file is copied) and returns only the new id.
        /// </summary>
        public string SaveSlide(SlideVO slide, string slideshowId, string username, string bookId)
        {
            slide.id = username + "_" + bookId + "_" + Guid.NewGuid().ToString();
            WriteSlide(slide, slideshowId, username, bookId);

            UpdateSlideOrder(slideshowId, slide.id, null); // Must be after WriteSlide
            return slide.id;
        }

        /// <summary>
        /// The distant id is read back from the stored row, not taken from the JSON, so an update
        /// keeps the slide's existing link; it is null if the row does not exist.
        /// </summary>
        public string UpdateSlide(string json, string slideId, string slideshowId, string username, string bookId)
        {
            var slide = JsonConvert.DeserializeObject<SlideVO>(json);
            slide.id = slideId;
            slide.distantId = GetDistantId(slideId);

            /* D787 - Suppression de l'existant les photos si on change la photo */
            if (slide.filepath != null && Path.IsPathRooted(slide.filepath))
            {
                string query = "SELECT + " + SLIDE_FILENAME + " FROM " + TABLE_SLIDES + " WHERE " + SLIDE_ID + " = @slideId AND " + SLIDE_FILENAME + " IS NOT NULL";
                using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
                {
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@slideId", slideId);
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var testvalue = reader.GetValue(0);
                                if (testvalue != DBNull.Value && testvalue != null)
                                {
                                    try
                                    {
                                        string fileName = reader.GetString(0);
                                        // Names that contain separators or other invalid file-name
                                        // characters, or that are "." or "..", are not deleted, so
                                        // only a plain file in the users data folder can be
                                        // removed.
                                        if (IsBareFileName(fileName))
                                        {
                                            File.Delete(Path.Combine(PathHelper.GetUsersDataFolder(PathHelper.GetUsersDataRootFolder()), fileName));
                                        }
                                    }
                                    catch (Exception)
                                    {

                                    }

                                }
                            }
                        }
                    }
                }
            }

            return WriteSlide(slide, slideshowId, username, bookId);
        }

        /// <summary>
        /// Unlike the JSON overload, this one neither reloads the distant id nor deletes an old
        /// file; whatever distantId the object holds is written.
        /// </summary>
        public string UpdateSlide(SlideVO slide, string slideId, string slideshowId, string username, string bookId)
        {
            slide.id = slideId;
            return WriteSlide(slide, slideshowId, username, bookId);
        }

        /// <summary>
        /// Returns the slide as JSON after it is written. The insert sets only the id and the
        /// slideshow, user and book columns, and only when the id is new. The update then writes
        /// the content columns every time. Slideshow, user, book and order are therefore never
        /// changed for an existing slide.
        /// </summary>
        private string WriteSlide(SlideVO slide, string slideshowId, string username, string bookId)
        {
            // Copy slide file to users data folder
            if (slide.filepath != null && Path.IsPathRooted(slide.filepath))
            {
                // GetNewFilePath picks a name that does not exist yet, so File.Copy, which does
                // not overwrite, finds a free target.
                string newFilepath = GetNewFilePath(slide.filepath, PathHelper.GetUsersDataRootFolder());
                File.Copy(slide.filepath, newFilepath);
                slide.filepath = Path.GetFileName(newFilepath);
            }

            string query;
            // If slide doesn't exist, create it
            query = "INSERT INTO " + TABLE_SLIDES
                        + " (" + SLIDE_ID + "," + SLIDESHOW_ID + "," + USER_USERNAME + "," + BOOK_ID + ")"
                        + " VALUES (@id,@slideshowId,@username,@bookId);"
                        + "UPDATE " + TABLE_SLIDES
                        + " SET " + SLIDE_DISTANT_ID + " = @distantId,"
                        + SLIDE_DELETED + " = @deleted,"
                        + SLIDE_NAME + " = @name,"
                        + SLIDE_TYPE + " = @type,"
                        + SLIDE_SUBTYPE + " = @subtype,"
                        + SLIDE_ARTICLE_TYPE + " = @articletype,"
                        + SLIDE_IDREF + " = @idref,"
                        + SLIDE_URL + " = @url,"
                        + SLIDE_FILENAME + " = @filename,"
                        + SLIDE_MODIFICATION_DATE + " = @modificationDate"
                        + " WHERE " + SLIDE_ID + " = @id";
            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@id", slide.id);
                    command.Parameters.AddWithValue("@distantId", slide.distantId);
                    // Passed as text, but the column's INTEGER affinity stores "1" and "0" as
                    // integers, so the long cast in LoadSlidesVO still works.
                    command.Parameters.AddWithValue("@deleted", slide.deleted ? "1" : "0");
                    command.Parameters.AddWithValue("@name", slide.name);
                    command.Parameters.AddWithValue("@type", slide.type);
                    command.Parameters.AddWithValue("@subtype", slide.sous_type);
                    command.Parameters.AddWithValue("@articletype", slide.article_type);
                    command.Parameters.AddWithValue("@idref", slide.idref);
                    command.Parameters.AddWithValue("@url", slide.url);
                    command.Parameters.AddWithValue("@filename", slide.filepath);
                    command.Parameters.AddWithValue("@slideshowId", slideshowId);
                    command.Parameters.AddWithValue("@username", username);
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@modificationDate", slide.modificationDate);
                    command.ExecuteNonQuery();
                }
            }

            // Both dates are refreshed after every write, and the slideshow takes the date carried
            // by the slide.
            dbHelper.UpdateLastUserDataDate(username, bookId);
            dbHelper.slideshows.UpdateModificationDate(slideshowId, username, bookId, slide.modificationDate);
            return JsonConvert.SerializeObject(slide);
        }

        /// <summary>
        /// Returns a path in the users data folder of the given root, creating the folder if
        /// needed. Only the file name of filePath is used, and its directory plays no part. It
        /// tries the original name first, then appends _1, _2 and so on before the extension. If
        /// photo.jpg and photo_1.jpg exist, the result is photo_2.jpg.
        /// </summary>
        private string GetNewFilePath(string filePath, string usersRootDataFolder)
        {
            string filesFolder = PathHelper.GetUsersDataFolder(usersRootDataFolder);

            Directory.CreateDirectory(filesFolder);

            string fileName = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);

            string newFilepath = Path.Combine(filesFolder, Path.GetFileName(filePath));
            int i = 1;
            while (File.Exists(newFilepath))
            {
                newFilepath = Path.Combine(filesFolder, fileName + "_" + i + extension);
                i++;
            }

            return newFilepath;
        }

        /// <summary>
        /// True only for a non-empty name with no character from Path.GetInvalidFileNameChars,
        /// which on Windows include both directory separators, and that is not "." or "..".
        /// </summary>
        private static bool IsBareFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName)
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && fileName != "."
                && fileName != "..";
        }

        /// <summary>
        /// Returns the user's slides of one slideshow in order. Rows with the deleted flag set are
        /// skipped unless loadDeleted is true. Filepath is returned as stored, without checking
        /// that the file exists.
        /// </summary>
        public SlidesVO LoadSlidesVO(string slideshowId, string username, string bookId, bool loadDeleted)
        {
            SlidesVO slides = new SlidesVO();

            String query = "SELECT * FROM " + TABLE_SLIDES
                        + " WHERE " + SLIDESHOW_ID + " = @slideshowId AND ";
            if (!loadDeleted)
            {
                query += SLIDE_DELETED + " = 0 AND ";
            }
            query += BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username ORDER BY(" + SLIDE_ORDER + ")";

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@slideshowId", slideshowId);
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@username", username);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            SlideVO slide = new SlideVO();
                            slide.id = reader[SLIDE_ID] as string;
                            slide.distantId = reader[SLIDE_DISTANT_ID] as string;
                            // The deleted and modification date columns depend on their DEFAULT 0
                            // to be non-null, because casting a DBNull to long throws.
                            slide.deleted = (long)reader[SLIDE_DELETED] == 1;
                            slide.name = reader[SLIDE_NAME] as string;
                            slide.type = reader[SLIDE_TYPE] as string;
                            slide.sous_type = reader[SLIDE_SUBTYPE] as string;
                            slide.article_type = reader[SLIDE_ARTICLE_TYPE] as string;
                            slide.idref = reader[SLIDE_IDREF] as string;
                            slide.url = reader[SLIDE_URL] as string;
                            slide.filepath = reader[SLIDE_FILENAME] as string;
                            slide.modificationDate = (long)reader[SLIDE_MODIFICATION_DATE];
                            slides.slides.Add(slide);
                        }
                    }
                }
            }

            return slides;
        }

        /// <summary>
        /// The JSON form of LoadSlidesVO. A slide whose file is no longer in the users data folder
        /// is sent with a null filepath; the stored row stays unchanged.
        /// </summary>
        public string LoadSlides(string slideshowId, string username, string bookId, bool loadDeleted)
        {
            SlidesVO slides = LoadSlidesVO(slideshowId, username, bookId, loadDeleted);

            foreach (SlideVO slide in slides.slides)
            {
                if (slide.filepath != null && !File.Exists(Path.Combine(PathHelper.GetUsersDataFolder(PathHelper.GetUsersDataRootFolder()), slide.filepath)))
                {
                    slide.filepath = null;
                }
            }

            return JsonConvert.SerializeObject(slides);
        }

        /// <summary>
        /// Computes the current time in milliseconds since the Unix epoch in UTC. When
        /// markOnlyAsDeleted is set, that date is stamped on the slide and its slideshow. The
        /// stored file is deleted in every case, even when the row is only flagged, and the slide's
        /// annotations are deleted too.
        /// </summary>
        public void DeleteSlide(string slideId, string username, string bookId, string usersDataRootFolder, bool markOnlyAsDeleted)
        {
            long date = Convert.ToInt64(Math.Floor(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds));

            if (markOnlyAsDeleted)
            {
                // The slideshow id is looked up from the slide row, so this must happen while the
                // row still exists. A hard delete later in this method would otherwise leave the
                // slideshow without the new date.
                UpdateModificationDate(slideId, username, bookId, date); // Must be before deleting mark slide as deleted
            }

            string query = "SELECT + " + SLIDE_FILENAME + " FROM " + TABLE_SLIDES + " WHERE " + SLIDE_ID + " = @slideId AND " + SLIDE_FILENAME + " IS NOT NULL";
            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@slideId", slideId);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var testvalue = reader.GetValue(0);
                            if (testvalue != DBNull.Value && testvalue != null)
                            {
                                try
                                {
                                    string fileName = reader.GetString(0);
                                    if (IsBareFileName(fileName))
                                    {
                                        // Unlike UpdateSlide, this resolves the file against the
                                        // root folder the caller passes, not the default users
                                        // data root.
                                        File.Delete(Path.Combine(PathHelper.GetUsersDataFolder(usersDataRootFolder), fileName));
                                    }
                                }
                                catch (Exception)
                                {

                                }

                            }
                        }
                    }
                }

                query = "DELETE FROM " + TABLE_SLIDES + " WHERE " + SLIDE_ID + " = @id";
                // Only a slide with a distant id is kept as a flagged row. A slide without one is
                // removed even when markOnlyAsDeleted is true, so the flag has no effect on it.
                var hasDistantId = GetDistantId(slideId) != null;
                if (markOnlyAsDeleted && hasDistantId)
                {
                    query = "UPDATE " + TABLE_SLIDES + " SET " + SLIDE_DELETED + " = 1," + SLIDE_MODIFICATION_DATE + " = @modificationDate WHERE " + SLIDE_ID + " = @id";
                }

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@id", slideId);
                    if(markOnlyAsDeleted && hasDistantId)
                    {
                        command.Parameters.AddWithValue("@modificationDate", date);
                    }
                    command.ExecuteNonQuery();
                }
            }

            dbHelper.annotations.deleteSlideAnnotations(slideId, username, bookId);
            dbHelper.UpdateLastUserDataDate(username, bookId);
        }

        /// <summary>
        /// A null slideshowId widens the selection to all of the user's slides for the book,
        /// including ones already flagged deleted. The ids are collected before any delete runs, so
        /// the reader is closed first. Each slide is then removed with markOnlyAsDeleted false,
        /// which always deletes the row and sets no modification dates.
        /// </summary>
        public void DeleteSlides(string slideshowId, string username, string bookId, string usersDataRootFolder)
        {
            string query;
            query = "SELECT " + SLIDE_ID + " FROM " + TABLE_SLIDES + " WHERE ";
            if (slideshowId != null)
            {
                query += SLIDESHOW_ID + " = @slideshowId" + " AND ";
            }
            query += BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

            List<string> slidesId = new List<string>();

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@slideshowId", slideshowId);
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@username", username);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var testvalue = reader.GetValue(0);
                            if (testvalue != DBNull.Value && testvalue != null)
                            {
                                slidesId.Add(reader.GetString(0));
                            }
                        }
                    }
                }
            }

            foreach (string slideId in slidesId)
            {
                DeleteSlide(slideId, username, bookId, usersDataRootFolder, false);
            }

            dbHelper.UpdateLastUserDataDate(username, bookId);
        }

        public string LoadSlidesAnnotations(string slideshowId, string username, string bookId)
        {
            return JsonConvert.SerializeObject(LoadSlidesAnnotationsVO(slideshowId, username, bookId));
        }

        /// <summary>
        /// Lists the user's slides of the slideshow in order, without filtering on the deleted
        /// flag. For each one it runs a separate annotations query through dbHelper.annotations.
        /// </summary>
        public SlidesAnnotationsVO LoadSlidesAnnotationsVO(string slideshowId, string username, string bookId)
        {
            SlidesAnnotationsVO slides = new SlidesAnnotationsVO();

            String query = "SELECT " + SLIDE_ID + " FROM " + TABLE_SLIDES
                        + " WHERE " + SLIDESHOW_ID + " = @slideshowId AND " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username ORDER BY(" + SLIDE_ORDER + ")";
            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@slideshowId", slideshowId);
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@username", username);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var slide = new SlideAnnotationsVO();
                            slide.id = reader[SLIDE_ID] as string;
                            AnnotationsVO slideAnnotations = dbHelper.annotations.loadAnnotationsVO(username, bookId, slide.id, false);
                            slide.annotations = slideAnnotations.annotations;
                            slides.slides.Add(slide);
                        }
                    }
                }
            }
            return slides;
        }

        /// <summary>
        /// The JSON holds the ordered slide ids and a modification date. Only the slideshow
        /// receives that date; the slides' own dates are left as they are.
        /// </summary>
        public void ReorderSlides(string json, string slideshowId, string username, string bookId)
        {
            var slidesOrder = JsonConvert.DeserializeObject<SlidesOrder>(json);
            this.ReorderSlides(slidesOrder.order, slideshowId);
            dbHelper.slideshows.UpdateModificationDate(slideshowId, username, bookId, slidesOrder.modificationDate);
        }

        /// <summary>
        /// Numbers the slides from 1 in list order, so ["a","b","c"] gives a=1, b=2, c=3. Slides
        /// missing from the list keep their old numbers, and each update uses its own connection.
        /// </summary>
        public void ReorderSlides(List<string> slidesOrder, string slideshowId)
        {
            int i = 1;
            foreach (string slideId in slidesOrder)
            {
                UpdateSlideOrder(slideshowId, slideId, i);
                i++;
            }
        }

        /// <summary>
        /// Returns the first non-null distant id for the slide. It returns null when the row is
        /// missing or its distant id is NULL.
        /// </summary>
        private string GetDistantId(string slideId)
        {
            string query;
            query = "SELECT " + SLIDE_DISTANT_ID + " FROM " + TABLE_SLIDES + " WHERE " + SLIDE_ID + " = @id";
            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {

                    command.Parameters.AddWithValue("@id", slideId);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var test = reader.GetValue(0);
                            if (test != DBNull.Value && test != null)
                            {
                                return (reader.GetString(0));
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the slide's date only when the id, book and user all match. It then looks up the
        /// slide's slideshow and gives it the same date. If no matching slide is found, the
        /// slideshow is left unchanged.
        /// </summary>
        public void UpdateModificationDate(string slideId, string username, string bookId, long modificationDate)
        {
            #region Update du slideDate
            string query = "UPDATE " + TABLE_SLIDES + " SET " + SLIDE_MODIFICATION_DATE + " = @modificationDate"
                        + " WHERE " + SLIDE_ID + " = @id AND " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username;";
            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@id", slideId);
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@username", username);
                    command.Parameters.AddWithValue("@modificationDate", modificationDate);
                    command.ExecuteNonQuery();
                }
            }
            #endregion

            #region Update du slideshowDate
            query = "SELECT " + SLIDESHOW_ID + " FROM " + TABLE_SLIDES + " WHERE " + SLIDE_ID + " = @id AND " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";
            string slideshowId = null;
            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@id", slideId);
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@username", username);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            slideshowId = reader.GetString(0);
                        }
                    }
                }
            }

            if (slideshowId != null)
            {
                dbHelper.slideshows.UpdateModificationDate(slideshowId, username, bookId, modificationDate);
            }
            #endregion
        }

        #endregion

        #region Copy methods

        /// <summary>
        /// SELECT * with a plain INSERT requires both tables to have the same column order. The
        /// rows are copied before the files, so CopySlidesFiles can rename a colliding file in a
        /// target row that already exists. Files go from the local users data root to the given
        /// folder.
        /// </summary>
        public void CopyToDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId, string usbDataFolder)
        {
            string query = "INSERT INTO "
                + dbNamePrefix + TABLE_SLIDES + " SELECT * FROM "
                + TABLE_SLIDES
                + " WHERE " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

            using (SQLiteCommand command = new SQLiteCommand(query, connection))
            {
                command.Parameters.AddWithValue("@bookId", bookId);
                command.Parameters.AddWithValue("@username", username);
                command.ExecuteNonQuery();
            }

            CopySlidesFiles(connection, "", dbNamePrefix, username, bookId, PathHelper.GetUsersDataRootFolder(), usbDataFolder);
        }

        /// <summary>
        /// INSERT OR REPLACE lets incoming rows overwrite local slides with the same id. The files
        /// then move from the given folder into the local users data root.
        /// </summary>
        public void CopyFromDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId, string usbDataFolder)
        {
            string query = "INSERT OR REPLACE INTO "
                + TABLE_SLIDES + " SELECT * FROM "
                + dbNamePrefix + TABLE_SLIDES
                + " WHERE " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

            using (SQLiteCommand command = new SQLiteCommand(query, connection))
            {
                command.Parameters.AddWithValue("@bookId", bookId);
                command.Parameters.AddWithValue("@username", username);
                command.ExecuteNonQuery();
            }

            CopySlidesFiles(connection, dbNamePrefix, "", username, bookId, usbDataFolder, PathHelper.GetUsersDataRootFolder());
        }

        /// <summary>
        /// Copies, for each source row with a valid bare file name, the file from the source root's
        /// data folder to the target root's data folder. Rows whose source file is missing are
        /// skipped. All queries run on the caller's connection, and the prefixes choose the source
        /// and target tables.
        /// </summary>
        void CopySlidesFiles(SQLiteConnection connection, string sourceDBNamePrefix, string targetDBNamePrefix, string username, string bookId, string sourceUsersDataRootFolder, string targetUsersDataRootFolder)
        {
            // Copy slides files
                string query = "SELECT " + SLIDE_FILENAME + "," + SLIDE_ID + " FROM "
                                + sourceDBNamePrefix + TABLE_SLIDES
                                + " WHERE " + SLIDE_FILENAME + " IS NOT NULL"
                                + " AND " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@username", username);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var testvalue = reader.GetValue(0);
                            var testvalue2 = reader.GetValue(1);
                            if (testvalue != DBNull.Value && testvalue != null && testvalue2 != DBNull.Value && testvalue2 != null && IsBareFileName(reader.GetString(0)))
                            {
                                string source = Path.Combine(PathHelper.GetUsersDataFolder(sourceUsersDataRootFolder), reader.GetString(0));
                                if (!File.Exists(source))
                                {
                                    continue;
                                }
                                string target = Path.Combine(PathHelper.GetUsersDataFolder(targetUsersDataRootFolder), reader.GetString(0));

                                Directory.CreateDirectory(Path.GetDirectoryName(target));
                                // When the name is already taken at the target, the copy gets a
                                // free name from GetNewFilePath and the target row is updated to
                                // match. For example, photo.jpg is copied as photo_1.jpg and that
                                // row's file name becomes photo_1.jpg.
                                if (File.Exists(target))
                                {
                                    // Dans le cas où le fichier de destination existe déjà, il faut créer un nouveau nom à ce nouveau fichier
                                    string slideId = reader.GetString(1);
                                    target = GetNewFilePath(target, targetUsersDataRootFolder);

                                    // Faire la mise à jour dans la base du chemin du fichier qui a été changé
                                    string updateQuery = "UPDATE " + targetDBNamePrefix + TABLE_SLIDES + " SET " + SLIDE_FILENAME + " = @filename WHERE " + SLIDE_ID + " = @id";
                                    using (SQLiteCommand updateCommand = new SQLiteCommand(updateQuery, connection))
                                    {
                                        updateCommand.Parameters.AddWithValue("@id", slideId);
                                        updateCommand.Parameters.AddWithValue("@filename", Path.GetFileName(target));
                                        updateCommand.ExecuteNonQuery();
                                    }
                                }
                                // File.Copy does not overwrite; a row whose source file is missing
                                // was skipped above.
                                File.Copy(source, target);
                            }
                        }
                    }
                }

        }

        #endregion
    }
}
