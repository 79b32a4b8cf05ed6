/*
 * Stores a user's per-book annotations in a SQLite table and keeps their recorded audio as
 * numbered mp3 files under the users' data folder. The Annotations class creates or migrates the
 * table when it is constructed. Every create or update then goes through writeAnnotation, which
 * relies on the primary key's replace-on-conflict rule so that one INSERT serves both new and
 * existing rows. Reads map each row back into an AnnotationVO and serialize it to JSON for
 * JSON-speaking callers. Deletes either remove rows or, for rows carrying a distant id, flag them
 * deleted with a fresh timestamp. Export and import copy rows between this table and a prefixed
 * table on a shared connection, then copy the audio files, renaming any that would collide.
 */
using System;
using Newtonsoft.Json;
using MiraTec.Model.VO;
using System.Data.SQLite;
using System.Data;
using System.Text;
using System.IO;
using Ionic.Zip;
using Yeti.MMedia.Mp3;
using Yeti.Lame;
using WaveLib;
using System.Diagnostics;
namespace MiraTec.Model{
	public class Annotations{
		
		/// <summary>
		/// Column names are shared by the schema, the insert statement and readAnnotationInfos, so
		/// renaming one constant changes all three consistently. Only the table name is public.
		/// </summary>
		public const String TABLE_ANNOTATIONS = "annotations";
		private const String ANNOTATION_ID = "annotation_id";
		private const String ANNOTATION_DISTANT_ID = "annotation_distant_id";
		private const String ANNOTATION_DELETED = "annotation_deleted";
		private const String ANNOTATION_SLIDE_ID = "annotation_slide_id";
		private const String ANNOTATION_ORIGIN = "annotation_origin";
		private const String ANNOTATION_SPINE_ITEM_INDEX = "annotation_spine_item_index";
		private const String ANNOTATION_IDREF = "annotation_idref";
		private const String ANNOTATION_CFI = "annotation_cfi";
		private const String ANNOTATION_CONTENT = "annotation_content";
		private const String ANNOTATION_ANNOTATED_TEXT = "annotated_text";
		private const String ANNOTATION_TYPE = "annotation_type";
		private const String ANNOTATION_COLOR = "annotation_color";
		private const String ANNOTATION_MODIFICATION_DATE = "annotation_modified_at";
		private const String ANNOTATION_POSITION_X = "annotation_position_x";
		private const String ANNOTATION_POSITION_Y = "annotation_position_y";
		private const String ANNOTATION_GRAPHIC_DATA = "annotation_graphic_data";
		private const String ANNOTATION_FILENAME = "annotation_filename";

		private const String USER_USERNAME = "user_username";
		private const String BOOK_ID = "book_id";
		private const String ANNOTATION_WIDGET_ID = "annotation_widget_id";
		private const String ANNOTATION_WIDGET_TYPE = "annotation_widget_type";
		private const String ANNOTATION_WIDGET_VALUE = "annotation_widget_value";

		/// <summary>
		/// Supplies the connection string, the previous schema version, the slides helper and the
		/// current user. Each method opens and disposes its own connection from connectionString,
		/// except the copy methods, which use the caller's connection.
		/// </summary>
		private DatabaseHelper dbHelper;
		/// <summary>
		/// The schema is created in the constructor, so the table exists before any other method of
		/// this instance runs.
		/// </summary>
		public Annotations(DatabaseHelper databaseHelper){
			dbHelper = databaseHelper;
			CreateSchema();
		}
		/// <summary>
		/// The primary key is declared ON CONFLICT REPLACE, so inserting an existing annotation_id
		/// replaces the whole row. writeAnnotation depends on this to perform updates.
		/// user_username and book_id must be non-null on every row.
		/// </summary>
		private void CreateSchema(){
			string createAnnotationsTableQuery = "CREATE TABLE IF NOT EXISTS " + TABLE_ANNOTATIONS + " ("
				+ ANNOTATION_ID + " TEXT PRIMARY KEY ON CONFLICT REPLACE,"
				+ ANNOTATION_DISTANT_ID + " TEXT,"
				+ ANNOTATION_DELETED + " INTEGER DEFAULT 0,"
				+ ANNOTATION_SLIDE_ID + " TEXT,"
				+ ANNOTATION_ORIGIN + " TEXT,"
				+ ANNOTATION_SPINE_ITEM_INDEX + " INTEGER,"
			    + ANNOTATION_IDREF + " TEXT,"
				+ ANNOTATION_CFI + " TEXT,"
				+ ANNOTATION_CONTENT + " TEXT,"
				+ ANNOTATION_ANNOTATED_TEXT + " TEXT,"
				+ ANNOTATION_TYPE + " TEXT NOT NULL,"
				+ ANNOTATION_COLOR + " TEXT,"
				+ ANNOTATION_MODIFICATION_DATE + " INTERGER,"
				+ ANNOTATION_POSITION_X + " INTERGER," 
				+ ANNOTATION_POSITION_Y + " INTERGER,"
				+ ANNOTATION_GRAPHIC_DATA + " TEXT,"
				+ ANNOTATION_FILENAME + " TEXT,"
				
				+ USER_USERNAME + " TEXT NOT NULL REFERENCES users('" + USER_USERNAME + "'),"
				+ BOOK_ID + " TEXT NOT NULL REFERENCES books('" + BOOK_ID + "'),"
				+ ANNOTATION_WIDGET_ID + " TEXT,"
				+ ANNOTATION_WIDGET_TYPE + " TEXT,"
				+ ANNOTATION_WIDGET_VALUE + " TEXT)";
			// CREATE TABLE IF NOT EXISTS leaves an existing table untouched, so a table from an
			// older layout keeps lacking the widget columns until the ALTER statements below add
			// them.
			dbHelper.ExecuteNonQuery(createAnnotationsTableQuery);
			// Runs only when previousVersion is between 1 and 2001003. A zero value skips it.
			if(dbHelper.previousVersion > 0 && dbHelper.previousVersion < 2001004){ // Migration for 2.1.4
				createAnnotationsTableQuery = "ALTER TABLE " + TABLE_ANNOTATIONS + " ADD COLUMN " + ANNOTATION_WIDGET_ID + " TEXT";
				dbHelper.ExecuteNonQuery(createAnnotationsTableQuery);
				createAnnotationsTableQuery = "ALTER TABLE " + TABLE_ANNOTATIONS + " ADD COLUMN " + ANNOTATION_WIDGET_TYPE + " TEXT";
				dbHelper.ExecuteNonQuery(createAnnotationsTableQuery);
				createAnnotationsTableQuery = "ALTER TABLE " + TABLE_ANNOTATIONS + " ADD COLUMN " + ANNOTATION_WIDGET_VALUE + " TEXT";
				dbHelper.ExecuteNonQuery(createAnnotationsTableQuery);
			}
		}
		/// <summary>
		/// Builds the row from client JSON but always discards any id in it. If the annotation
		/// belongs to a slide, the slide's modification date is moved to the annotation's date
		/// first.
		/// </summary>
		public string saveAnnotation(string json, string username, string bookId, string slideId){
			AnnotationVO annotationData = JsonConvert.DeserializeObject<AnnotationVO>(json);
			// On s'assure que l'annotation a un ID unique
			annotationData.id = username + "_" + bookId + "_" + Guid.NewGuid().ToString();
			annotationData.slideId = slideId;
			if(slideId != null){
				dbHelper.slides.UpdateModificationDate(slideId, username, bookId, annotationData.modificationDate);
			}
			return writeAnnotation(annotationData, username, bookId);
		}
		/// <summary>
		/// Same id rule as the JSON overload, but it touches neither slideId nor the slide's
		/// modification date. The caller's object is mutated and its id overwritten.
		/// </summary>
		public string saveAnnotation(AnnotationVO annotation, string username, string bookId){
			annotation.id = username + "_" + bookId + "_" + Guid.NewGuid().ToString();
			return writeAnnotation(annotation, username, bookId);
		}
		/// <summary>
		/// Because the write replaces the whole row, the distant id is reloaded from the stored row
		/// so it survives the update. It becomes null when annotationId has no row yet.
		/// </summary>
		public string updateAnnotation(string json, string annotationId, string username, string bookId, string slideId){
			AnnotationVO annotationData = JsonConvert.DeserializeObject<AnnotationVO>(json);
			annotationData.id = annotationId;
			annotationData.distantId = GetDistantId(annotationId);
			annotationData.slideId = slideId;
			if(slideId != null){
				dbHelper.slides.UpdateModificationDate(slideId, username, bookId, annotationData.modificationDate);
			}
			return writeAnnotation(annotationData, username, bookId);
		}
		/// <summary>
		/// Keeps whatever distantId and slideId the given object already holds. The replacing
		/// insert writes them as they are.
		/// </summary>
		public string updateAnnotation(AnnotationVO annotation, string annotationId, string username, string bookId){
			annotation.id = annotationId;
			return writeAnnotation(annotation, username, bookId);
		}
		/// <summary>
		/// Every write sets annotation_deleted back to 0, so rewriting a soft-deleted row revives
		/// it. Null properties are bound as SQL NULL.
		/// </summary>
		private string writeAnnotation(AnnotationVO annotation, string username, string bookId){
			// Insert the annotation in the database, using annotation id as primary key. If already exists, just replace data.
			string insertQuery = "INSERT INTO " + TABLE_ANNOTATIONS 
				+ " (" + ANNOTATION_ID + ","
				+ ANNOTATION_DISTANT_ID + ","
		        + ANNOTATION_DELETED + ","
				+ ANNOTATION_SLIDE_ID + ","
				+ ANNOTATION_ORIGIN + ","
				+ ANNOTATION_SPINE_ITEM_INDEX + ","
				+ ANNOTATION_IDREF + ","
				+ ANNOTATION_CFI + ","
				+ ANNOTATION_CONTENT + ","
				+ ANNOTATION_ANNOTATED_TEXT + ","
				+ ANNOTATION_TYPE + ","
				+ ANNOTATION_COLOR + ","
				+ ANNOTATION_MODIFICATION_DATE + ","
				+ ANNOTATION_POSITION_X + ","
		        + ANNOTATION_POSITION_Y + ","
		        + ANNOTATION_GRAPHIC_DATA + ","
		        + ANNOTATION_FILENAME + ","
				+ USER_USERNAME + ","
				+ BOOK_ID + ","
		        + ANNOTATION_WIDGET_ID + ","
		        + ANNOTATION_WIDGET_TYPE + ","
		        + ANNOTATION_WIDGET_VALUE
				+ ") VALUES (@id,@distantId,0,@slideId,@origin,@spineItemIndex,@idref,@cfi,@content,@annotatedText,@type,@color,@modificationDate,@positionX,@positionY,@graphicData,@filename,@username,@bookId,@widgetId,@widgetType,@widgetValue);";
			
			using(var connection = new SQLiteConnection(dbHelper.connectionString)){
				connection.Open();
				using(var cmd = new SQLiteCommand(insertQuery, connection)){
					cmd.Parameters.AddWithValue("@id", annotation.id);
					cmd.Parameters.AddWithValue("@distantId", annotation.distantId);
					cmd.Parameters.AddWithValue("@slideId", annotation.slideId);
					cmd.Parameters.AddWithValue("@origin", annotation.origin);
					cmd.Parameters.AddWithValue("@spineItemIndex", annotation.spineItemIndex);
					cmd.Parameters.AddWithValue("@idref", annotation.idref);
					cmd.Parameters.AddWithValue("@cfi", annotation.cfi);
					cmd.Parameters.AddWithValue("@content", annotation.content);
					cmd.Parameters.AddWithValue("@annotatedText", annotation.annotatedText);
					cmd.Parameters.AddWithValue("@type", annotation.type);
					cmd.Parameters.AddWithValue("@color", annotation.color);
					cmd.Parameters.AddWithValue("@modificationDate", annotation.modificationDate);
					cmd.Parameters.AddWithValue("@positionX", annotation.positionX);
					cmd.Parameters.AddWithValue("@positionY", annotation.positionY);
					cmd.Parameters.AddWithValue("@graphicData", annotation.graphicData);
					// The audio file name travels in the annotation's audioUri property but is
					// stored in the annotation_filename column. readAnnotationInfos maps it back.
					cmd.Parameters.AddWithValue("@filename", annotation.audioUri);
					cmd.Parameters.AddWithValue("@username", username);
					cmd.Parameters.AddWithValue("@bookId", bookId);
					cmd.Parameters.AddWithValue("@widgetId", annotation.widgetId);
					cmd.Parameters.AddWithValue("@widgetType", annotation.widgetType);
					cmd.Parameters.AddWithValue("@widgetValue", annotation.widgetValue);
					cmd.ExecuteNonQuery();
				}
			}
			// The user's last data date is touched after every write, so any sync relying on it
			// sees the change.
			dbHelper.UpdateLastUserDataDate(username, bookId);
			// Returns the annotation as written, including the id just assigned, so callers learn
			// the generated id.
			return JsonConvert.SerializeObject(annotation);
		}
		/// <summary>
		/// Soft-deleted rows are excluded, so the JSON lists only live annotations.
		/// </summary>
		public string loadAnnotations(string username, string bookId, string slideId){
			AnnotationsVO annotationsVO = loadAnnotationsVO(username, bookId, slideId, false);
			return JsonConvert.SerializeObject(annotationsVO);
		}
		public AnnotationsVO loadAnnotationsVO(string username, string bookId, string slideId, bool loadDeleted){
			AnnotationsVO annotationsVO = new AnnotationsVO();
			string query = "SELECT * FROM " + TABLE_ANNOTATIONS + " WHERE book_id = @bookId AND user_username = @username";
			if(!loadDeleted){
				query += " AND annotation_deleted = 0";
			}
			if(slideId != null){
				query += " AND annotation_slide_id = @slideId";
			}else{
				query += " AND annotation_slide_id IS NULL";
			}
			using(var connection = new SQLiteConnection(dbHelper.connectionString)){
				connection.Open();
				using(var cmd = new SQLiteCommand(query, connection)){
					cmd.Parameters.AddWithValue("@bookId", bookId);
					cmd.Parameters.AddWithValue("@username", username);
					cmd.Parameters.AddWithValue("@slideId", slideId);
					using(var reader = cmd.ExecuteReader()){
						while(reader.Read()){
							 AnnotationVO annotation = new AnnotationVO();
							 readAnnotationInfos(reader, annotation);
							 annotationsVO.annotations.Add(annotation);
						}
					}
				}
			}
			return annotationsVO;
		}
		/// <summary>
		/// Nullable columns read through "as", which yields null for DBNull. The deleted flag and
		/// modification date are cast directly to long. SQLite returns INTEGER values as Int64, and
		/// these two columns must hold a value on every row read here.
		/// </summary>
		private void readAnnotationInfos(SQLiteDataReader reader, AnnotationVO annotation){
			annotation.id = reader[ANNOTATION_ID] as string;
			annotation.distantId = reader[ANNOTATION_DISTANT_ID] as string;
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
			annotation.audioUri = reader[ANNOTATION_FILENAME] as String;
			annotation.widgetId = reader[ANNOTATION_WIDGET_ID] as string;
			annotation.widgetType = reader[ANNOTATION_WIDGET_TYPE] as string;
			annotation.widgetValue = reader[ANNOTATION_WIDGET_VALUE] as string;
		}
		/// <summary>
		/// Rows are matched on the slide id alone. The username and bookId only feed the
		/// last-user-data date.
		/// </summary>
		public void deleteSlideAnnotations(string slideId, string username, string bookId){
			string query = "DELETE FROM " + TABLE_ANNOTATIONS + " WHERE " + ANNOTATION_SLIDE_ID + " = @id";
			using(SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString)){
				connection.Open();
				using(SQLiteCommand cmd = new SQLiteCommand(query, connection)){
					cmd.Parameters.AddWithValue("@id", slideId);
					cmd.ExecuteNonQuery();
				}
			}
			dbHelper.UpdateLastUserDataDate(username, bookId);
		}
		public void deleteAnnotation(string annotationId, string bookId, bool markOnlyAsDeleted, string slideId){
			// Milliseconds since the Unix epoch in UTC. For example, 1.5 seconds after the epoch
			// gives 1500.
			long nowTime = (long)Math.Floor(DateTime.UtcNow.Subtract(new DateTime(1970,1,1)).TotalMilliseconds);
			if(slideId != null){
				dbHelper.slides.UpdateModificationDate(slideId, dbHelper.currentUser.username, bookId, nowTime);
			}
			
			// The file path is read from the row before the row is deleted. Failures to delete the
			// file are ignored, so the row change still happens.
			string audioFilepath = GetAudioFilepath(annotationId);
			if(audioFilepath != null && File.Exists(audioFilepath)){
				try{
					File.Delete(audioFilepath);
				}catch(Exception e){}
			}
			string query = "DELETE FROM " + TABLE_ANNOTATIONS + " WHERE " + ANNOTATION_ID + " = @id";
			// Checked before the statement runs, because a hard delete would leave nothing to
			// query.
			bool hasDistantId = HasDistantId(annotationId);
			// Four cases: without markOnlyAsDeleted, or with it but no distant id, the row is
			// removed. Only when both are true is it flagged deleted with nowTime as its
			// modification date. Either way, an attached audio file is removed.
			if(markOnlyAsDeleted){
				if(hasDistantId){ // La suppression ne sera effective qu'après synchro auprès du serveur
					query = "UPDATE " + TABLE_ANNOTATIONS + " SET " + ANNOTATION_DELETED + " = 1," + ANNOTATION_MODIFICATION_DATE + " = @modificationDate WHERE " + ANNOTATION_ID + " = @id";
				}
			}
			using(SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString)){
				connection.Open();
				using(SQLiteCommand cmd = new SQLiteCommand(query, connection)){
					cmd.Parameters.AddWithValue("@id", annotationId);
					if(markOnlyAsDeleted){
						if(hasDistantId){
							cmd.Parameters.AddWithValue("@modificationDate", nowTime);
						}
					}
					cmd.ExecuteNonQuery();
				}
			}
			// Uses the current user from dbHelper rather than a parameter, so a current user must
			// be set before calling.
			dbHelper.UpdateLastUserDataDate(dbHelper.currentUser.username, bookId);
		}
		/// <summary>
		/// Audio file names are collected from the rows before the rows are deleted, since the
		/// names live only in those rows. File deletion errors are swallowed.
		/// </summary>
		public void deleteAnnotations(string username, string bookId, string usersDataRootFolder){
			// Delete audio files (if any)
			string query = "SELECT " + ANNOTATION_FILENAME + " FROM " + TABLE_ANNOTATIONS + " WHERE " + ANNOTATION_FILENAME + " IS NOT NULL AND book_id = @bookId AND user_username = @username";
			using(var connection = new SQLiteConnection(dbHelper.connectionString)){
				connection.Open();
				using(var cmd = new SQLiteCommand(query, connection)){
					cmd.Parameters.AddWithValue("@bookId", bookId);
					cmd.Parameters.AddWithValue("@username", username);
					using(var reader = cmd.ExecuteReader()){
						while(reader.Read()){
							object readValue = reader.GetValue(0);
							if(readValue != DBNull.Value || readValue != null){
								// Names that resolve outside the users' data folder give a null
								// path and are skipped.
								String filepath = CombineInFolder(PathHelper.GetUsersDataFolder(usersDataRootFolder), reader.GetString(0));
								if(filepath != null && File.Exists(filepath)){
									try{
										File.Delete(filepath);
									}catch(Exception e){}
								}
							}
						}
					}
				}
			}
			// Removes every row of this user and book, including soft-deleted ones, regardless of
			// slide.
			query = "DELETE FROM " + TABLE_ANNOTATIONS + " WHERE book_id = @bookId AND user_username = @username";
			using(var connection = new SQLiteConnection(dbHelper.connectionString)){
				connection.Open();
				using(var cmd = new SQLiteCommand(query, connection)){
					cmd.Parameters.AddWithValue("@bookId", bookId);
					cmd.Parameters.AddWithValue("@username", username);
					cmd.ExecuteNonQuery();
				}
			}
			dbHelper.UpdateLastUserDataDate(username, bookId);
		}
		/// <summary>
		/// The id is the primary key, so at most one row comes back. The method returns on the
		/// first row and yields false when there is none.
		/// </summary>
		private bool HasDistantId(string annotationId){
			// Vérification de la présence d'un distant ID
			string query = "SELECT " + ANNOTATION_DISTANT_ID + " FROM " + TABLE_ANNOTATIONS + " WHERE " + ANNOTATION_ID + " = @id";
			using(var connection = new SQLiteConnection(dbHelper.connectionString)){
				connection.Open();
				using(var cmd = new SQLiteCommand(query, connection)){
					cmd.Parameters.AddWithValue("@id", annotationId);
					using(var reader = cmd.ExecuteReader()){
						while(reader.Read()){
							object readValue = reader.GetValue(0);
							return readValue != DBNull.Value && readValue != null;
						}
					}
				}
			}
			return false;
		}
		/*
		 * Used for exporting purpose
		 */
		public void CopyToDB(SQLiteConnection connection, String dbNamePrefix, String username, String bookId, String usbDataFolder){
			// The prefix is prepended to the table name to address the other database's table on
			// the same connection. SELECT * relies on both tables having the same columns in the
			// same order. The connection is owned by the caller.
			string query = "INSERT OR REPLACE INTO " + dbNamePrefix + TABLE_ANNOTATIONS + " SELECT * FROM " + TABLE_ANNOTATIONS + " WHERE book_id = @bookId AND user_username = @username";
			using(var cmd = new SQLiteCommand(query, connection)){
				cmd.Parameters.AddWithValue("@bookId", bookId);
				cmd.Parameters.AddWithValue("@username", username);
				cmd.ExecuteNonQuery();
			}
			// Rows are copied before the audio files, because CopyAudioFiles may rename a file by
			// updating the row that has just landed in the target table.
			CopyAudioFiles(connection, "", dbNamePrefix, username, bookId, PathHelper.GetUsersDataRootFolder(), usbDataFolder);
		}
		/*
		 * Used for importing purpose
		 */
		public void CopyFromDB(SQLiteConnection connection, String dbNamePrefix, String username, String bookId, String usbDataFolder){
			// Mirror of CopyToDB: the prefixed table is the source, and the local table and data
			// folder are the target.
			string query = "INSERT OR REPLACE INTO " + TABLE_ANNOTATIONS + " SELECT * FROM " + dbNamePrefix + TABLE_ANNOTATIONS + " WHERE book_id = @bookId AND user_username = @username";
			using(var cmd = new SQLiteCommand(query, connection)){
				cmd.Parameters.AddWithValue("@bookId", bookId);
				cmd.Parameters.AddWithValue("@username", username);
				cmd.ExecuteNonQuery();
			}
			CopyAudioFiles(connection, dbNamePrefix, "", username, bookId, usbDataFolder, PathHelper.GetUsersDataRootFolder());
		}
		/// <summary>
		/// Reads file names from the source table. When a file of that name already exists in the
		/// target folder, a fresh numbered name is generated against the target table and written
		/// into the copied row. File.Copy then writes to the new path, so an existing target file
		/// is never overwritten.
		/// </summary>
		private void CopyAudioFiles(SQLiteConnection connection, String sourceDBNamePrefix, String targetDBNamePrefix, String username, String bookId, string sourceUsersDataRootFolder, String targetUsersDataRootFolder){
			// Copy audio files
			string query = "SELECT " + ANNOTATION_FILENAME + ", " + ANNOTATION_ID + " FROM " + sourceDBNamePrefix + TABLE_ANNOTATIONS + " WHERE " + ANNOTATION_FILENAME + " IS NOT NULL AND book_id = @bookId AND user_username = @username";
			using(var cmd = new SQLiteCommand(query, connection)){
				cmd.Parameters.AddWithValue("@bookId", bookId);
				cmd.Parameters.AddWithValue("@username", username);
				using(var reader = cmd.ExecuteReader()){
					while(reader.Read()){
						object readFilename = reader.GetValue(0);
						object readAnnotationId = reader.GetValue(1);
						if(readFilename != DBNull.Value && readFilename != null && readAnnotationId != DBNull.Value && readAnnotationId != null){
							string sourceFilepath = CombineInFolder(PathHelper.GetUsersDataFolder(sourceUsersDataRootFolder), reader.GetString(0));
							string targetFilepath = CombineInFolder(PathHelper.GetUsersDataFolder(targetUsersDataRootFolder), reader.GetString(0));
							// Names that resolve outside the data folder, or whose source file is
							// missing, are skipped rather than copied.
							if(sourceFilepath == null || targetFilepath == null || !File.Exists(sourceFilepath)){
								continue;
							}
							// Creates any subfolder the stored name implies before copying.
							Directory.CreateDirectory(Path.GetDirectoryName(targetFilepath));
							if (File.Exists(targetFilepath)) {
								string annotationId = reader.GetString(1);
								// Example: if "3.mp3" already exists in the target folder and the
								// target table's highest name is "7.mp3", the file is copied as
								// "8.mp3" and the row is updated to match.
								string newAudioFilename = GetNewAudioFilename(connection, targetDBNamePrefix, targetUsersDataRootFolder);
								targetFilepath = Path.Combine(PathHelper.GetUsersDataFolder(targetUsersDataRootFolder), newAudioFilename);
								query = "UPDATE " + targetDBNamePrefix + TABLE_ANNOTATIONS + " SET " + ANNOTATION_FILENAME + " = @filename WHERE " + ANNOTATION_ID + " = @id";
								using(var updateCmd = new SQLiteCommand(query, connection)){
									updateCmd.Parameters.AddWithValue("@id", annotationId);
									updateCmd.Parameters.AddWithValue("@filename", newAudioFilename);
									updateCmd.ExecuteNonQuery();
								}
							}
							File.Copy(sourceFilepath, targetFilepath);
						}
					}
				}
			}
		}
		/// <summary>
		/// The audio is encoded and saved before any row is written. If saving fails, null is
		/// returned and no annotation is stored.
		/// </summary>
		public string SaveAudioAnnotation(string json, string audioBase64, string username, string bookId, string slideId){
			// Write the mp3 file
			string filename = SaveAudioFile(audioBase64, null);
			if(filename == null){
				return null;
			}
			AnnotationVO annotation = JsonConvert.DeserializeObject<AnnotationVO>(json);
			// On s'assure que l'annotation a un ID unique
			annotation.id = username + "_" + bookId + "_" + Guid.NewGuid().ToString();
			annotation.slideId = slideId;
			annotation.audioUri = filename;
			return writeAnnotation(annotation, username, bookId);
		}
		/// <summary>
		/// Sorting by length first makes the numeric order hold for names of the form N.mp3. For
		/// example, between "9.mp3" and "10.mp3", "10.mp3" is longer and wins, giving nextIndex 11.
		/// A plain text sort would pick "9.mp3". Every stored name must be digits followed by
		/// ".mp3" for int.Parse to succeed.
		/// </summary>
		private string GetNewAudioFilename(SQLiteConnection connection, string dbNamePrefix, string usersRootDataFolder){
			int nextIndex = 1;
			// On récupère le nom du dernier fichier généré et incrémente
			string query = "SELECT " + ANNOTATION_FILENAME + " FROM " + dbNamePrefix + TABLE_ANNOTATIONS + " WHERE " + ANNOTATION_FILENAME + " IS NOT NULL ORDER BY LENGTH(" + ANNOTATION_FILENAME + ") DESC, " + ANNOTATION_FILENAME + " DESC LIMIT 1";
			using(var cmd = new SQLiteCommand(query, connection)){
				using(var reader = cmd.ExecuteReader()){
					while(reader.Read()){
						object readValue = reader.GetValue(0);
						if(readValue != DBNull.Value && readValue != null){
							string previousFilename = reader.GetString(0);
							nextIndex = 1 + int.Parse(previousFilename.Substring(0, previousFilename.Length - ".mp3".Length));
						}
					}
				}
			}
			// The database maximum is only a starting point. The loop below skips numbers whose
			// file already exists on disk: with 11.mp3 and 12.mp3 present, the result is 13.mp3.
			string filename = nextIndex + ".mp3";
			string dirpath = PathHelper.GetUsersDataFolder(usersRootDataFolder);
			string path = Path.Combine(dirpath, filename);
			while(File.Exists(path)){
				nextIndex++;
				filename = nextIndex + ".mp3";
				path = Path.Combine(dirpath, filename);
			}
			return filename;
		}
		/// <summary>
		/// Opens a connection on the local database and picks the next free name in the users' data
		/// folder returned by PathHelper.GetUsersDataRootFolder().
		/// </summary>
		public string GetNewAudioFilename(string usersRootDataFolder){
			string filename = null;
			using(var connection = new SQLiteConnection(dbHelper.connectionString)){
				connection.Open();
				filename = GetNewAudioFilename(connection, "", PathHelper.GetUsersDataRootFolder());
			}
			return filename;
		}
		/// <summary>
		/// Decodes base64 wave audio and encodes it to mp3 in the users' data folder. A null
		/// filename means a new numbered name is generated. Returns the file name used, or null
		/// when the name escapes the data folder or encoding fails. Invalid base64 throws before
		/// anything is written.
		/// </summary>
		public string SaveAudioFile(string audioBase64, string filename){
			if(filename == null){
				using(var connection = new SQLiteConnection(dbHelper.connectionString)){
					connection.Open();
					filename = GetNewAudioFilename(connection, "", PathHelper.GetUsersDataRootFolder());
				}
			}
			MemoryStream ms = new MemoryStream(Convert.FromBase64String(audioBase64));
			WaveStream reader = new WaveStream(ms);
			try
			{
				string filepath = CombineInFolder(PathHelper.GetUsersDataFolder(PathHelper.GetUsersDataRootFolder()), filename);
				if(filepath == null){
					return null;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(filepath));
				// FileMode.Create truncates an existing file of the same name.
				FileStream fileStream = new FileStream(filepath, FileMode.Create);
				Mp3Writer writer;
				try
				{
					writer = new Mp3Writer(fileStream, reader.Format);
				}
				catch
				{
					fileStream.Close();
					throw;
				}
				try
				{
					// Copies the wave data in chunks of the encoder's preferred size until Read
					// returns 0.
					byte[] buff = new byte[writer.OptimalBufferSize];
					int nBuffs = 0;
					while ((nBuffs = reader.Read(buff, 0, buff.Length)) > 0)
						writer.Write(buff, 0, nBuffs);
				}catch(Exception e){
					Trace.WriteLine("Error saving audio file : " + e.Message);
					return null;
				}
				finally
				{
					writer.Close();
				}						
			}
			finally
			{
				reader.Close();
			}
			return filename;
		}
		/// <summary>
		/// Returns the full path of the annotation's audio file, or null when it has none or the
		/// stored name resolves outside the data folder. The file itself is not checked for
		/// existence.
		/// </summary>
		public string GetAudioFilepath(string annotationId){
			string query = "SELECT + " + ANNOTATION_FILENAME + " FROM " + TABLE_ANNOTATIONS + " WHERE " + ANNOTATION_ID + " = @annotationId AND " + ANNOTATION_FILENAME + " IS NOT NULL";
			using(var connection = new SQLiteConnection(dbHelper.connectionString)){
				connection.Open();
				using(var cmd = new SQLiteCommand(query, connection)){
					cmd.Parameters.AddWithValue("@annotationId", annotationId);
					using(var reader = cmd.ExecuteReader()){
						while(reader.Read()){
							object readValue = reader.GetValue(0);
							if(readValue != DBNull.Value && readValue != null){
								return CombineInFolder(PathHelper.GetUsersDataFolder(PathHelper.GetUsersDataRootFolder()), reader.GetString(0));
							}
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Includes soft-deleted rows. Returns 0 when the user has no annotations for the book,
		/// because MAX over no rows yields NULL.
		/// </summary>
		public long GetLastUserDataTimestamp(string username, string bookId){
			string query = "SELECT MAX(" + ANNOTATION_MODIFICATION_DATE + ") FROM " + TABLE_ANNOTATIONS + " WHERE " + USER_USERNAME + " = @username AND " + BOOK_ID + " = @bookId";
			using(var connection = new SQLiteConnection(dbHelper.connectionString)){
				connection.Open();
				using(var cmd = new SQLiteCommand(query, connection)){
					cmd.Parameters.AddWithValue("@username", username);
					cmd.Parameters.AddWithValue("@bookId", bookId);
					using(var reader = cmd.ExecuteReader()){
						while(reader.Read()){
							object readValue = reader.GetValue(0);
							if(readValue != DBNull.Value && readValue != null){
								return reader.GetInt64(0);
							}
						}
					}
				}
			}
			return 0;
		}
		/// <summary>
		/// Resolves the name against the folder and returns null unless the result stays inside it.
		/// Example: folder "/data/users" and name "a/1.mp3" give "/data/users/a/1.mp3". The name
		/// "../x.mp3" resolves to "/data/x.mp3", which lacks the "/data/users/" prefix, so the
		/// result is null. The comparison ignores case.
		/// </summary>
		private static string CombineInFolder(string folder, string filename){
			string basePath = Path.GetFullPath(folder);
			string fullPath = Path.GetFullPath(Path.Combine(basePath, filename));
			// The trailing separator stops a sibling such as "/data/users2" from passing the
			// prefix test for "/data/users".
			string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
			if(!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)){
				return null;
			}
			return fullPath;
		}
		/// <summary>
		/// Returns the stored distant id, or null when the row is missing or the column is NULL.
		/// </summary>
		private string GetDistantId(string annotationId){
			// Récupération du distant ID
			string query = "SELECT " + ANNOTATION_DISTANT_ID + " FROM " + TABLE_ANNOTATIONS + " WHERE " + ANNOTATION_ID + " = @id";
			using(var connection = new SQLiteConnection(dbHelper.connectionString)){
				connection.Open();
				using(var cmd = new SQLiteCommand(query, connection)){
					cmd.Parameters.AddWithValue("@id", annotationId);
					using(var reader = cmd.ExecuteReader()){
						while(reader.Read()){
							object readValue = reader.GetValue(0);
							if(readValue != DBNull.Value && readValue != null){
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
