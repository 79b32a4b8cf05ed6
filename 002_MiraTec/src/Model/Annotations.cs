/*
 * Stores a user's annotations on a book, optionally tied to a slide, in the SQLite table
 * annotations, and keeps recorded audio as numbered MP3 files in the users' data folder.
 * Annotations arrive as JSON or AnnotationVO objects and get a local id built from username, book
 * id and a GUID. Every insert and update goes through writeAnnotation, which replaces the row with
 * the same id and then calls UpdateLastUserDataDate on the DatabaseHelper. Deletion either removes
 * rows or, when a distant id exists, only flags them. CopyToDB and CopyFromDB move rows and their
 * audio files between this database and one named by a table prefix on the caller's connection.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using MiraTec.Model.VO;
using Newtonsoft.Json;
using WaveLib;
using Yeti.MMedia.Mp3;

namespace MiraTec.Model
{
    /// <summary>
    /// Each operation opens its own SQLiteConnection from dbHelper.connectionString, except the
    /// copy methods and the private GetNewAudioFilename, which work on the connection they are
    /// given.
    /// </summary>
    public class Annotations
    {

        /// <summary>
        /// Only GetNewAudioFilename and GetAudioFilepath build SQL from this constant; the other
        /// statements spell out the table name, so the two must stay equal.
        /// </summary>
        public const string TABLE_ANNOTATIONS = "annotations";

        // COLUMNS
        private const string ANNOTATION_ID = "annotation_id";
        /// <summary>
        /// These names must match the columns made in CreateSchema, because readAnnotationInfos and
        /// the audio queries look values up by them.
        /// </summary>
        private const string ANNOTATION_DISTANT_ID = "annotation_distant_id";
        private const string ANNOTATION_DELETED = "annotation_deleted";
        private const string ANNOTATION_SLIDE_ID = "annotation_slide_id";
        private const string ANNOTATION_ORIGIN = "annotation_origin";
        private const string ANNOTATION_SPINE_ITEM_INDEX = "annotation_spine_item_index";
        private const string ANNOTATION_IDREF = "annotation_idref";
        private const string ANNOTATION_CFI = "annotation_cfi";
        private const string ANNOTATION_CONTENT = "annotation_content";
        private const string ANNOTATION_ANNOTATED_TEXT = "annotated_text";
        private const string ANNOTATION_TYPE = "annotation_type";
        private const string ANNOTATION_COLOR = "annotation_color";
        private const string ANNOTATION_MODIFICATION_DATE = "annotation_modified_at";
        private const string ANNOTATION_POSITION_X = "annotation_position_x";
        private const string ANNOTATION_POSITION_Y = "annotation_position_y";
        private const string ANNOTATION_GRAPHIC_DATA = "annotation_graphic_data";
        /// <summary>
        /// The column holds a bare file name relative to the users' data folder, such as "3.mp3",
        /// and readers join it to that folder through CombineInFolder.
        /// </summary>
        private const string ANNOTATION_FILENAME = "annotation_filename";
        private const string USER_USERNAME = "user_username";
        private const string BOOK_ID = "book_id";
        private const string ANNOTATION_WIDGET_ID = "annotation_widget_id";
        private const string ANNOTATION_WIDGET_TYPE = "annotation_widget_type";
        private const string ANNOTATION_WIDGET_VALUE = "annotation_widget_value";

        /// <summary>
        /// Supplies the connection string, previousVersion, slides, currentUser and
        /// UpdateLastUserDataDate that the methods below rely on.
        /// </summary>
        private DatabaseHelper dbHelper;

        public Annotations(DatabaseHelper databaseHelper)
        {
            this.dbHelper = databaseHelper;
            // Runs before any other method can be called, so the table and its widget columns
            // exist for every later query.
            CreateSchema();
        }


        /**
       * Creates the table inside the database if not existing
       * 
       * */
        private void CreateSchema()
        {
            // IF NOT EXISTS leaves an existing table as it is. Because annotation_id is declared
            // ON CONFLICT REPLACE, an INSERT with an id already present replaces the whole row,
            // which is how writeAnnotation performs updates.
            string SQLcmd = "CREATE TABLE IF NOT EXISTS " +
                            "annotations " +
                            "(" +
                            "annotation_id           TEXT      PRIMARY KEY     ON CONFLICT REPLACE, " +
                            "annotation_distant_id    TEXT,"+
                            "annotation_deleted INTEGER DEFAULT 0,"+
                            "annotation_slide_id    TEXT, " +
                            "annotation_origin       TEXT, " +
                            "annotation_spine_item_index     INTEGER, " +
                            "annotation_idref        TEXT, " +
                            "annotation_cfi          TEXT, " +
                            "annotation_content      TEXT, " +
                            "annotated_text          TEXT, " +
                            "annotation_type         TEXT      NOT NULL, " +
                            "annotation_color        TEXT, " +
                            "annotation_modified_at     INTERGER," +
                            "annotation_position_x        INTERGER," +
                            "annotation_position_y        INTERGER," +
                            "annotation_graphic_data       TEXT,            " +
                            "annotation_filename      TEXT," +
                            "user_username                TEXT      NOT NULL REFERENCES users('user_username'), " +
                            "book_id                      TEXT      NOT NULL REFERENCES books('book_id'),"+
                            "annotation_widget_id       	TEXT," +
                            "annotation_widget_type     	TEXT," +
                            "annotation_widget_value     	TEXT" +
                            ")";
            dbHelper.ExecuteNonQuery(SQLcmd);
            // The three widget columns are added only when previousVersion is above zero and below
            // 2001004; a table made by the CREATE above already has them.
            if (dbHelper.previousVersion > 0 && dbHelper.previousVersion < 2001004) {
                SQLcmd = "ALTER TABLE annotations ADD COLUMN annotation_widget_id TEXT";
                dbHelper.ExecuteNonQuery(SQLcmd);
                SQLcmd = "ALTER TABLE annotations ADD COLUMN annotation_widget_type TEXT";
                dbHelper.ExecuteNonQuery(SQLcmd);
                SQLcmd = "ALTER TABLE annotations ADD COLUMN annotation_widget_value TEXT";
                dbHelper.ExecuteNonQuery(SQLcmd);
            }
        }

        /**
       * Insert an annotation in the database.
       * json is a JSON object representing an annotation.
       * Returns the saved annotation as a JSON object, containing the new local id,
       * which is username_bookId_uuid.
       * 
       */
        public string saveAnnotation(string json, string username, string bookId, String slideId)
        {
            // Any id carried in the JSON is overwritten. For example, username "u1" and bookId
            // "b7" give "u1_b7_" followed by a 36-character GUID.
            AnnotationVO annotation = JsonConvert.DeserializeObject<AnnotationVO>(json);
            annotation.id = username + "_" + bookId + "_" + Guid.NewGuid().ToString();
            annotation.slideId = slideId;
            // A null slideId stores the annotation with a NULL slide, which loadAnnotationsVO
            // later matches with IS NULL; a slide id also moves that slide's modification date to
            // the annotation's.
            if (slideId != null)
            {
                dbHelper.slides.UpdateModificationDate(slideId, username, bookId, annotation.modificationDate);
            }
            return writeAnnotation(annotation, username, bookId);
        }

        /// <summary>
        /// Only the id is replaced; slideId, distantId and every other field are written exactly as
        /// the object holds them, and no slide date is touched.
        /// </summary>
        public string saveAnnotation(AnnotationVO annotation, string username, string bookId)
        {
            annotation.id = username + "_" + bookId + "_" + Guid.NewGuid().ToString();
            return writeAnnotation(annotation, username, bookId);
        }

        /// <summary>
        /// Reusing annotationId makes the insert in writeAnnotation replace the stored row rather
        /// than add one.
        /// </summary>
        public string updateAnnotation(string json, string annotationId, string username, string bookId, String slideId)
        {
            AnnotationVO annotation = JsonConvert.DeserializeObject<AnnotationVO>(json);
            annotation.id = annotationId;
            // Warning : conserve the distant id
            annotation.distantId = GetDistantId(annotationId);
            annotation.slideId = slideId;
            if (slideId != null)
            {
                dbHelper.slides.UpdateModificationDate(slideId, username, bookId, annotation.modificationDate);
            }
            return writeAnnotation(annotation, username, bookId);
        }

        /// <summary>
        /// Unlike the JSON overload, distantId comes from the object and is not read back from the
        /// table.
        /// </summary>
        public string updateAnnotation(AnnotationVO annotation, string annotationId, string username, string bookId)
        {
            annotation.id = annotationId;
            return writeAnnotation(annotation, username, bookId);
        }

        /// <summary>
        /// Writes every column in one INSERT with annotation_deleted fixed at 0, so rewriting a
        /// flagged annotation clears its deleted flag. It then refreshes the user's last data date
        /// and returns the annotation, with its id, as JSON.
        /// </summary>
        private string writeAnnotation(AnnotationVO annotation, string username, string bookId)
        {
            string SQLcmd = "INSERT INTO annotations " +
            "(" +
                "annotation_id,"+
                "annotation_distant_id,"+
                "annotation_deleted,"+
                "annotation_slide_id,"+
                "annotation_origin," +
                "annotation_spine_item_index," +
                "annotation_idref," +
                "annotation_cfi," +
                "annotation_content," +
                "annotated_text," +
                "annotation_type," +
                "annotation_color," +
                "annotation_modified_at," +
                "annotation_position_x," +
                "annotation_position_y," +
                "annotation_graphic_data," +
                "annotation_filename," +
                "user_username," +
                "book_id," +
                "annotation_widget_id," +
                "annotation_widget_type," +
                "annotation_widget_value" +
            ") VALUES (" +
                "@id," +
                "@distantId," +
                "0," +
                "@slideId," +
                "@origin," +
                "@spineItemIndex," +
                "@idref," +
                "@cfi," +
                "@content," +
                "@annotatedText," +
                "@type," +
                "@color," +
                "@modificationDate," +
                "@positionX," +
                "@positionY," +
                "@graphicData," +
                "@filename," +
                "@username," +
                "@bookId," +
                "@widgetId," +
                "@widgetType," +
                "@widgetValue);";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(SQLcmd, conn))
                {
                    command.Parameters.AddWithValue("@id", annotation.id);
                    command.Parameters.AddWithValue("@distantId", annotation.distantId);
                    command.Parameters.AddWithValue("@slideId", annotation.slideId);
                    command.Parameters.AddWithValue("@origin", annotation.origin);
                    command.Parameters.AddWithValue("@spineItemIndex", annotation.spineItemIndex);
                    command.Parameters.AddWithValue("@idref", annotation.idref);
                    command.Parameters.AddWithValue("@cfi", annotation.cfi);
                    command.Parameters.AddWithValue("@content", annotation.content);
                    command.Parameters.AddWithValue("@annotatedText", annotation.annotatedText);
                    command.Parameters.AddWithValue("@type", annotation.type);
                    command.Parameters.AddWithValue("@color", annotation.color);
                    command.Parameters.AddWithValue("@modificationDate", annotation.modificationDate);
                    command.Parameters.AddWithValue("@positionX", annotation.positionX);
                    command.Parameters.AddWithValue("@positionY", annotation.positionY);
                    command.Parameters.AddWithValue("@graphicData", annotation.graphicData);
                    // The VO's audioUri is stored as the file name column; readAnnotationInfos
                    // maps it back the same way.
                    command.Parameters.AddWithValue("@filename", annotation.audioUri);
                    command.Parameters.AddWithValue("@username", username);
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@widgetId", annotation.widgetId);
                    command.Parameters.AddWithValue("@widgetType", annotation.widgetType);
                    command.Parameters.AddWithValue("@widgetValue", annotation.widgetValue);

                    command.ExecuteNonQuery();
                }
            }
            // Runs only after the insert succeeded; an exception from the insert skips it.
            dbHelper.UpdateLastUserDataDate(username, bookId);
            return JsonConvert.SerializeObject(annotation);
        }

        /**
         * Returns all the annotations for the current bookId and the given username.
         * 
         * 
         * 
         */
        public string loadAnnotations(string username, string bookId, String slideId)
        {
            // Flagged annotations are left out here; callers that need them use loadAnnotationsVO
            // with loadDeleted set.
            AnnotationsVO annots = loadAnnotationsVO(username, bookId, slideId, false);
            string serializedAnnots = JsonConvert.SerializeObject(annots);
            // Debug.WriteLine is compiled only into DEBUG builds, so release builds skip this
            // output.
            Debug.WriteLine(serializedAnnots);
            return serializedAnnots;
        }

        /// <summary>
        /// Builds the query by appending filters. Rows must always match book and user; unless
        /// loadDeleted is set, only rows with annotation_deleted 0 are kept. A null slideId selects
        /// only book-level rows through IS NULL, because "= NULL" would match nothing in SQL.
        /// </summary>
        public AnnotationsVO loadAnnotationsVO(string username, string bookId, String slideId, bool loadDeleted)
        {
            AnnotationsVO annots = new AnnotationsVO();
            String requestString =
                "SELECT * FROM annotations WHERE book_id = @bookId AND user_username = @username";
            if (!loadDeleted) {
                requestString += " AND annotation_deleted = 0";
            }
            if (slideId != null)
            {
                requestString += " AND annotation_slide_id = @slideId";
            }
            else
            {
                requestString += " AND annotation_slide_id IS NULL";
            }
            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(requestString, conn))
                {
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@username", username);
                    // The parameter is bound even when the query uses IS NULL instead; an unused
                    // parameter does not change the result.
                    command.Parameters.AddWithValue("@slideId", slideId);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            AnnotationVO annotation = new AnnotationVO();
                            readAnnotationInfos(reader, annotation);
                            annots.annotations.Add(annotation);
                        }
                    }

                }
            }
            // With no matching rows, the AnnotationsVO returns with its list unchanged from
            // construction.
            return annots;
        }

        /// <summary>
        /// The "as" casts turn DBNull into null for text and nullable numbers. The deleted flag and
        /// modification date are cast directly, so those two columns must hold integers in every
        /// row read.
        /// </summary>
        private void readAnnotationInfos(SQLiteDataReader reader, AnnotationVO annotation)
        {
            annotation.id = reader[ANNOTATION_ID] as string;
            annotation.distantId = reader[ANNOTATION_DISTANT_ID] as string;
            // Only the value 1 counts as deleted; 0 and any other number read as not deleted.
            annotation.deleted = (long)reader[ANNOTATION_DELETED] == 1;
            annotation.slideId = reader[ANNOTATION_SLIDE_ID] as string;
            annotation.origin = reader[ANNOTATION_ORIGIN] as string;
            annotation.spineItemIndex = reader[ANNOTATION_SPINE_ITEM_INDEX] as long?;
            annotation.idref = reader[ANNOTATION_IDREF] as string;
            annotation.cfi = reader[ANNOTATION_CFI] as string;
            annotation.content = reader[ANNOTATION_CONTENT] as string;
            annotation.annotatedText = reader[ANNOTATION_ANNOTATED_TEXT] as string;
            annotation.type = reader[ANNOTATION_TYPE] as string;
            annotation.color = reader[ANNOTATION_COLOR] as string;
            annotation.modificationDate = (long)reader[ANNOTATION_MODIFICATION_DATE];
            annotation.positionX = reader[ANNOTATION_POSITION_X] as long?;
            annotation.positionY = reader[ANNOTATION_POSITION_Y] as long?;
            annotation.graphicData = reader[ANNOTATION_GRAPHIC_DATA] as string;
            annotation.audioUri = reader[ANNOTATION_FILENAME] as string;
            annotation.widgetId = reader[ANNOTATION_WIDGET_ID] as string;
            annotation.widgetType = reader[ANNOTATION_WIDGET_TYPE] as string;
            annotation.widgetValue = reader[ANNOTATION_WIDGET_VALUE] as string;
        }


        /*
         * Only required because of older versions of the app that attach annotations to slides and the corresponding deletion
         * */
        public void deleteSlideAnnotations(string slideId, string username, String bookId)
        {

            // Matches on slide id alone, so rows of any user or book carrying this slide id are
            // removed. Username and bookId serve only the last data date call, and the rows' audio
            // files stay on disk.
            string SQLcmd =
                "DELETE FROM annotations WHERE annotation_slide_id = @id";
            
            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(SQLcmd, conn))
                {
                    command.Parameters.AddWithValue("@id", slideId);

                    command.ExecuteNonQuery();
                }
            }
            dbHelper.UpdateLastUserDataDate(username, bookId);
        }

        /// <param name="markOnlyAsDeleted">
        /// In certain case, the delete must be transmited to the server. This is the case when the deletion occurs on the device.
        /// The annotation is marked as deleted but not deleted from the database.
        /// This cannot be made when a synchronization occurs, indeed the server doesnt know that the annotation must not be sent back anymore to the device.
        /// </param>
        public void deleteAnnotation(string annotationId, string bookId, bool markOnlyAsDeleted, String slideId)
        {
            // Whole milliseconds since the Unix epoch; for example, 1.5 seconds after it gives
            // 1500. The same value goes to the slide and to the flagged row.
            long date = Convert.ToInt64(Math.Floor(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds));
            if (slideId != null)
            {
                // The user comes from dbHelper.currentUser, as no username is passed in.
                dbHelper.slides.UpdateModificationDate(slideId, dbHelper.currentUser.username, bookId, date);
            }
            // The path must be read before the row is deleted, since it comes from the row. The
            // file is removed even when the row is only flagged, and a failed delete is ignored so
            // the database step still runs.
            String audioFilepath = GetAudioFilepath(annotationId);
            if (audioFilepath != null && File.Exists(audioFilepath))
            {
                try
                {
                    File.Delete(audioFilepath);
                }
                catch (Exception e)
                {
                }
            }
                
            String SQLcmd =
                "DELETE FROM annotations WHERE annotation_id = @id";
            // Flagging happens only when markOnlyAsDeleted is set and the row has a distant id; an
            // annotation without a distant id is removed outright even when flagging was
            // requested.
            bool hasDistantId = HasDistantId(annotationId);
            if (markOnlyAsDeleted && hasDistantId) {
                SQLcmd = "UPDATE annotations SET annotation_deleted = 1,"+
                        		"annotation_modified_at = @modificationDate " +
                        	"WHERE annotation_id = @id";
            }
            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(SQLcmd, conn))
                {
                    command.Parameters.AddWithValue("@id", annotationId);
                    // Must repeat the condition that chose the UPDATE, since only that statement
                    // has the @modificationDate placeholder.
                    if (markOnlyAsDeleted && hasDistantId)
                    {
                        command.Parameters.AddWithValue("@modificationDate", date);
                    }

                    command.ExecuteNonQuery();
                }
            }
            dbHelper.UpdateLastUserDataDate(dbHelper.currentUser.username, bookId);
        }

        /*
         * Deletes all the annotations for the given username / bookId
         * */
        public void deleteAnnotations(string username, string bookId, string usersDataRootFolder)
        {
            // Audio files are removed first because their names are read from the rows that the
            // second statement deletes; reversing the steps would lose the names.
            String SQLgetAudioFilesCmd =
                "SELECT annotation_filename FROM annotations WHERE annotation_filename IS NOT NULL " +
                    "AND book_id = @bookId AND user_username = @username";
            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(SQLgetAudioFilesCmd, conn))
                {
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@username", username);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            object obj = reader.GetValue(0);
                            if (obj != DBNull.Value && obj != null)
                            {
                                // Names that resolve outside the users' data folder come back null
                                // from CombineInFolder and are skipped. Here the folder is derived
                                // from the usersDataRootFolder argument, not from
                                // PathHelper.GetUsersDataRootFolder.
                                string filepath = CombineInFolder(PathHelper.GetUsersDataFolder(usersDataRootFolder), reader.GetString(0));
                                if (filepath != null && File.Exists(filepath))
                                {
                                    try
                                    {
                                        File.Delete(filepath);
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Removes every row for the pair, flagged or not, with no record kept for syncing.
            String SQLcmd = "DELETE FROM annotations WHERE book_id = @bookId AND user_username = @username";
            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(SQLcmd, conn))
                {
                    command.Parameters.AddWithValue("@bookId", bookId);
                    command.Parameters.AddWithValue("@username", username);

                    command.ExecuteNonQuery();
                }
            }
            dbHelper.UpdateLastUserDataDate(username, bookId);
        }

        /// <summary>
        /// Returns on the first row; annotation_id is the primary key, so at most one row exists. A
        /// missing row or a NULL distant id gives false, while any non-NULL value, even an empty
        /// string, gives true.
        /// </summary>
        private bool HasDistantId(string annotationId)
        {
            string SQLcmd =
                "SELECT annotation_distant_id FROM annotations WHERE annotation_id = @id";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(SQLcmd, conn))
                {
                    command.Parameters.AddWithValue("@id", annotationId);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            object obj = reader.GetValue(0);
                            return obj != DBNull.Value && obj != null;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// dbNamePrefix is pasted before the table name, so a prefix such as "usb." addresses a
        /// table of that schema on the same connection. SELECT * relies on both tables having the
        /// same columns in the same order. Rows are copied before audio, because CopyAudioFiles
        /// renames files by updating the target table's copied rows.
        /// </summary>
        public void CopyToDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId, string usbDataFolder)
        {
            using (SQLiteCommand command = new SQLiteCommand("INSERT OR REPLACE INTO " + dbNamePrefix +
                "annotations SELECT * FROM annotations WHERE book_id = @bookId AND user_username = @username", connection))
            {
                command.Parameters.AddWithValue("@bookId", bookId);
                command.Parameters.AddWithValue("@username", username);
                command.ExecuteNonQuery();
            }

            // Audio moves from the local users' data root to usbDataFolder, the reverse of
            // CopyFromDB.
            CopyAudioFiles(connection, "", dbNamePrefix, username, bookId, PathHelper.GetUsersDataRootFolder(), usbDataFolder);
        }

        /// <summary>
        /// Mirror of CopyToDB: the prefixed table is the source and the local table the target, and
        /// the rows are copied before their audio files.
        /// </summary>
        public void CopyFromDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId, string usbDataFolder)
        {
            using (SQLiteCommand command = new SQLiteCommand("INSERT OR REPLACE INTO " +
                "annotations SELECT * FROM " + dbNamePrefix + "annotations WHERE book_id = @bookId AND user_username = @username", connection))
            {
                command.Parameters.AddWithValue("@bookId", bookId);
                command.Parameters.AddWithValue("@username", username);
                command.ExecuteNonQuery();
            }

            CopyAudioFiles(connection, dbNamePrefix, "", username, bookId, usbDataFolder, PathHelper.GetUsersDataRootFolder());
        }

        /// <summary>
        /// For each source row of the book and user with a file name, copies the audio file into
        /// the target folder. If the target already has a file with that name, it generates a free
        /// number from the target table and folder, writes the new name into the target row with
        /// the same id, and copies under that name.
        /// </summary>
        private void CopyAudioFiles(SQLiteConnection connection, String sourceDBNamePrefix, String targetDBNamePrefix, string username, 
            string bookId, String sourceUsersDataRootFolder, String targetUsersDataRootFolder)
        {
            using (SQLiteCommand command = new SQLiteCommand("SELECT " + ANNOTATION_FILENAME + "," + ANNOTATION_ID +
                " FROM " + sourceDBNamePrefix + "annotations WHERE " + ANNOTATION_FILENAME + " IS NOT NULL " +
                "AND " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username", connection))
            {
                command.Parameters.AddWithValue("@bookId", bookId);
                command.Parameters.AddWithValue("@username", username);

                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object filename = reader.GetValue(0);
                        object annotationId = reader.GetValue(1);
                        if (filename != DBNull.Value && filename != null && annotationId != DBNull.Value && annotationId != null)
                        {
                            string sourceFilepath = CombineInFolder(PathHelper.GetUsersDataFolder(sourceUsersDataRootFolder), reader.GetString(0));
                            string targetFilepath = CombineInFolder(PathHelper.GetUsersDataFolder(targetUsersDataRootFolder), reader.GetString(0));
                            // Rows whose file is missing, or whose name resolves outside either
                            // folder, are skipped without error.
                            if (sourceFilepath == null || targetFilepath == null || !File.Exists(sourceFilepath))
                            {
                                continue;
                            }
                            // Makes sure the target data folder exists before copying.
                            Directory.CreateDirectory(Path.GetDirectoryName(targetFilepath));
                            if (File.Exists(targetFilepath))
                            {
                                string id = reader.GetString(1);
                                string newFilename = GetNewAudioFilename(connection, targetDBNamePrefix, targetUsersDataRootFolder);
                                // The new name is a generated "<number>.mp3", so it is joined with
                                // Path.Combine rather than checked through CombineInFolder.
                                targetFilepath = Path.Combine(PathHelper.GetUsersDataFolder(targetUsersDataRootFolder), newFilename);

                                using (SQLiteCommand command2 = new SQLiteCommand("UPDATE " + targetDBNamePrefix + "annotations SET " + ANNOTATION_FILENAME + " = @filename " +
                                         "WHERE " + ANNOTATION_ID + " = @id", connection))
                                {
                                    command2.Parameters.AddWithValue("@id", id);
                                    command2.Parameters.AddWithValue("@filename", newFilename);
                                    command2.ExecuteNonQuery();
                                }
                            }
                            // File.Copy without overwrite throws if the target exists, which the
                            // renaming step above prevents for the name it checked.
                            File.Copy(sourceFilepath, targetFilepath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form and returns the joined path only if it lies inside
        /// the folder; a null or empty folder means the current directory. For example, folder
        /// "C:\data" with "..\x.mp3" gives "C:\x.mp3", which lacks the prefix "C:\data\" and yields
        /// null. The trailing separator keeps "C:\data2\x.mp3" from passing for "C:\data", and the
        /// check ignores case.
        /// </summary>
        private static string CombineInFolder(string folder, string filename)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            string full = Path.GetFullPath(Path.Combine(baseFull, filename));
            string prefix = baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFull : baseFull + Path.DirectorySeparatorChar;
            if (!full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return full;
        }

        /// <summary>
        /// The audio is saved before the row is written; if saving returns null, no row is written
        /// and null is returned. Unlike saveAnnotation, no slide modification date is updated.
        /// </summary>
        public string SaveAudioAnnotation(string json, string audioBase64, string username, string bookId, string slideId)
        {
            string filename = SaveAudioFile(audioBase64, null);
            if (filename == null)
            {
                return null;
            }
            AnnotationVO annotation = JsonConvert.DeserializeObject<AnnotationVO>(json);
            annotation.id = username + "_" + bookId + "_" + Guid.NewGuid().ToString();
            annotation.slideId = slideId;
            annotation.audioUri = filename;
            return writeAnnotation(annotation, username, bookId);
        }

        /// <summary>
        /// The next name is one past the largest stored name, then advanced past any file already
        /// on disk. For example, a MAX of "7.mp3" gives 8, and if 8.mp3 exists the result is 9.mp3.
        /// MAX compares the leading number, so "10.mp3" sorts above "9.mp3".
        /// </summary>
        private string GetNewAudioFilename(SQLiteConnection connection, string dbNamePrefix, string usersRootDataFolder)
        {
            // Max
            int number = 1;
            // MAX ranges over the whole table, across every user and book, so each new number is
            // higher than any name stored in that table.
            using (SQLiteCommand command = new SQLiteCommand("SELECT MAX(CAST(" + ANNOTATION_FILENAME + " AS INTEGER)) " +
                                                             "FROM " + dbNamePrefix + TABLE_ANNOTATIONS, connection))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object obj = reader.GetValue(0);
                        // An empty table, or one with no file names, makes MAX return NULL, so
                        // number stays 1 and the first name is "1.mp3".
                        if (obj != DBNull.Value && obj != null)
                        {
                            // CAST keeps the leading number of each stored name, so the maximum is
                            // compared as a number.
                            number = 1 + Convert.ToInt32(obj);
                        }
                    }
                }
            }

            // Find the first available filename
            string filename2 = number + ".mp3";
            // Files on disk that no row names yet are also skipped by the loop below, so the
            // result names no existing file at the time of the check.
            string usersDataFolder = PathHelper.GetUsersDataFolder(usersRootDataFolder);
            string filepath = Path.Combine(usersDataFolder, filename2);
            while (File.Exists(filepath))
            {
                number++;
                filename2 = number + ".mp3";
                filepath = Path.Combine(usersDataFolder, filename2);
            }

            return filename2;
        }

        /// <summary>
        /// Opens its own connection to the local database and numbers against the local table and
        /// PathHelper.GetUsersDataRootFolder().
        /// </summary>
        public string GetNewAudioFilename(String usersRootDataFolder)
        {
            string filename = null;
            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                filename = GetNewAudioFilename(connection, "", PathHelper.GetUsersDataRootFolder());
            }

            return filename;
        }

        /// <summary>
        /// Decodes the base64 text as a WAV stream, encodes it to MP3 under the given name or a
        /// newly generated one, and returns that name. It returns null when the name resolves
        /// outside the users' data folder or the encoding loop fails.
        /// </summary>
        public string SaveAudioFile(string audioBase64, string filename)
        {
            string ret = filename;
            if (ret == null)
            {
                using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
                {
                    connection.Open();
                    ret = GetNewAudioFilename(connection, "", PathHelper.GetUsersDataRootFolder());
                }
            }

            // Convert.FromBase64String throws FormatException on invalid text, before any try
            // block, so that error reaches the caller.
            var srcStream = new WaveStream(new MemoryStream(Convert.FromBase64String(audioBase64)));
            try
            {
                string usersDataFolder = PathHelper.GetUsersDataFolder(PathHelper.GetUsersDataRootFolder());
                string filepath = CombineInFolder(usersDataFolder, ret);
                // Returning here still runs the outer finally, which closes the source stream.
                if (filepath == null)
                {
                    return null;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(filepath));
                
                // FileMode.Create truncates a file that already has this name.
                var fileStream = new FileStream(filepath, FileMode.Create);
                Mp3Writer destStream;
                try
                {
                    // If the encoder cannot be built for this format, the file stream is closed
                    // and the exception rethrown, since destStream would otherwise be unassigned.
                    destStream = new Mp3Writer(fileStream, srcStream.Format);
                }
                catch
                {
                    fileStream.Close();
                    throw;
                }
                try
                {
                
                    byte[] buff = new byte[destStream.OptimalBufferSize];
                    int count = 0;
                    // Reads until Read returns 0, passing only the bytes actually read on each
                    // pass.
                    while ((count = srcStream.Read(buff, 0, buff.Length)) > 0) {
                        destStream.Write(buff, 0, count);
                    }

                }
                catch (Exception e)
                {
                    // Errors while encoding are traced and reported as a null name rather than
                    // thrown.
                    Trace.WriteLine("Error saving audio file : " + e.Message);
                    ret = null;
                }
                finally
                {
                    destStream.Close();
                }
            }
            finally
            {
                srcStream.Close();
            }
            return ret;
        }

        /// <summary>
        /// Returns the full path of the annotation's audio file, or null when the row is missing,
        /// has no file name, or names a path outside the users' data folder.
        /// </summary>
        public string GetAudioFilepath(string annotationId)
        {
            string SQLcmd = "SELECT + " + ANNOTATION_FILENAME + " FROM " + TABLE_ANNOTATIONS +
                            " WHERE " + ANNOTATION_ID + " = @annotationId AND "+ANNOTATION_FILENAME + " IS NOT NULL";
            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(SQLcmd, conn))
                {
                    command.Parameters.AddWithValue("@annotationId", annotationId);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            object obj = reader.GetValue(0);
                            if (obj != DBNull.Value && obj != null)
                            {
                                string filename = reader.GetString(0);
                                String usersRootDataFolder = PathHelper.GetUsersDataRootFolder();
                                String usersDataFolder = PathHelper.GetUsersDataFolder(usersRootDataFolder);
                                return CombineInFolder(usersDataFolder, filename);
                            }
                        }

                    }

                }
            }
            return null;
        }

        /*
         * This function returns the max of the time stamp for the annotations
         * that belong to the (username, bookId).
         */
        public long GetLastUserDataTimestamp(string username, string bookId)
        {
            // MAX includes flagged rows; with no rows it returns NULL and the method returns 0.
            long timestamp = 0;
            string SQLcmd = "SELECT MAX(annotation_modified_at) FROM annotations WHERE "
                                + "user_username = @username AND book_id = @bookId";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(SQLcmd, conn))
                {
                    command.Parameters.AddWithValue("@username", username);
                    command.Parameters.AddWithValue("@bookId", bookId);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            object obj = reader.GetValue(0);
                            if (obj != DBNull.Value && obj != null)
                            {
                                return reader.GetInt64(0);
                            }
                        }

                    }
                }
            }
            return timestamp;
        }

        /// <summary>
        /// Returns null when no row has this id or its distant id is NULL; updateAnnotation uses it
        /// to carry the stored value into the rewritten row.
        /// </summary>
        private string GetDistantId(string annotationId)
        {
            string SQLcmd =
                "SELECT annotation_distant_id FROM annotations WHERE annotation_id = @id";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(SQLcmd, conn))
                {
                    command.Parameters.AddWithValue("@id", annotationId);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            object obj = reader.GetValue(0);
                            if (obj != DBNull.Value && obj != null)
                            {
                                return reader.GetString(0);
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
