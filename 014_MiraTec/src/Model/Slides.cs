using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using JDP;
using Newtonsoft.Json;
using MiraTec.Model.VO;
using System.IO;

namespace MiraTec.Model
{
	/// <summary>
	/// Slide rows of the local database, keyed by slide id and scoped by user and book, plus the
	/// attached files in the user's data folder. Every method opens its own connection, except the
	/// sync methods, which use the caller's connection.
	/// </summary>
	public class Slides
	{

		private const String TABLE_SLIDES = "slides";

		private const String SLIDE_ID = "slide_id";
		private const String SLIDE_DISTANT_ID = "slide_distant_id";
		private const String SLIDE_DELETED = "slide_deleted";
		private const String SLIDE_NAME = "slide_name";
		private const String SLIDE_TYPE = "slide_type";
		private const String SLIDE_SUBTYPE = "slide_subtype";
		private const String SLIDE_ARTICLE_TYPE = "slide_article_type";
		private const String SLIDE_IDREF = "slide_idref";
		private const String SLIDE_URL = "slide_url";
		private const String SLIDE_FILENAME = "slide_filename";
		private const String SLIDE_ORDER = "slide_order";
		private const String SLIDESHOW_ID = "slideshow_id";
		private const String USER_USERNAME = "user_username";
		private const String BOOK_ID = "book_id";
        private const String SLIDE_MODIFICATION_DATE = "slide_modified_at";
      

		private DatabaseHelper dbHelper;

		public Slides(DatabaseHelper databaseHelper)
		{
			dbHelper = databaseHelper;
			CreateSchema();
		}

		private void CreateSchema()
		{
			String create = "CREATE TABLE IF NOT EXISTS "
			                + TABLE_SLIDES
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
			                + SLIDESHOW_ID + " TEXT NOT NULL REFERENCES " + "slideshows" + "('" + SLIDESHOW_ID + "'),"
			                + USER_USERNAME + " TEXT NOT NULL REFERENCES " + "users" + "('" + USER_USERNAME + "'),"
                            + BOOK_ID + " TEXT NOT NULL REFERENCES " + "books" + "('" + BOOK_ID + "'),"
							+ SLIDE_MODIFICATION_DATE + " INTEGER DEFAULT 0)";			
			dbHelper.ExecuteNonQuery(create);

            // Ajout 2.6
            if (dbHelper.previousVersion > 0 && dbHelper.previousVersion < 2001000)
            {
                create = "ALTER TABLE " + TABLE_SLIDES + " ADD COLUMN " + SLIDE_MODIFICATION_DATE + " INTEGER DEFAULT 0";
                dbHelper.ExecuteNonQuery(create);
            } // Fin ajout 2.6
			
			
			
		}


		/// <summary>
		/// Sets a slide's position. A null newOrder means "append at the end of the slideshow". The
		/// UPDATE matches on slide id only, so slideshowId matters only when computing the end
		/// position.
		/// </summary>
		private void UpdateSlideOrder(String slideshowId, String slideId, int? newOrder)
		{
			int order = 0;

			// If no order has been provided, determine what the highest position available is for the provided slideshow
			if (!newOrder.HasValue)
			{
				const String query = "SELECT MAX(" + SLIDE_ORDER + ") FROM " + TABLE_SLIDES
				                     + " WHERE " + SLIDESHOW_ID + " = @slideshowId";

				using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();

					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						command.Parameters.AddWithValue("@slideshowId", slideshowId);
						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
                                object val = reader.GetValue(0);
                                if (val != DBNull.Value && val != null)
								{
									// Appends after the last slide: a MAX of 4 gives order 5. An
									// empty slideshow yields a NULL MAX, so order stays 0.
									order = 1 + reader.GetInt32(0);
								}
							}
						}
					}
				}
			}
			else
			{
				order = newOrder.Value;
			}

			// Update order in database
			{
				const string query = "UPDATE " + TABLE_SLIDES + " SET " + SLIDE_ORDER + " = @order"
				                     + " WHERE " + SLIDE_ID + " = @id";

				using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();

					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						command.Parameters.AddWithValue("@id", slideId);
						command.Parameters.AddWithValue("@order", order);
						command.ExecuteNonQuery();
					}
				}
			}
		}


		/**
     * Save the informations of the new slide and put it in the database
     *
     * @param json           Slide informations in json format
     * @param slideshowId    The slideshow's unique identifier
     * @param username       The user's username
     * @param bookId         The book's unique identifier
     * @return               The informations of the inserted slideshow
     */
		public String SaveSlide(String json, String slideshowId, String username, String bookId)
		{
			SlideVO slidevo = JsonConvert.DeserializeObject<SlideVO>(json);
			// Ids have the form username_bookId_guid, so they are unique across users and books in
			// a shared database.
			slidevo.id = username + "_" + bookId + "_" + System.Guid.NewGuid().ToString();

			String result = WriteSlide(slidevo, slideshowId, username, bookId);

			// Update order
			UpdateSlideOrder(slideshowId, slidevo.id, null);

			return result;
		}

		public string SaveSlide(SlideVO slide, String slideshowId, String username, String bookId)
		{
			slide.id = username + "_" + bookId + "_" + System.Guid.NewGuid().ToString();

            WriteSlide(slide, slideshowId, username, bookId);

			// Update order
			UpdateSlideOrder(slideshowId, slide.id, null);

			return slide.id;
		}



		/**
     * Update a slide informations and put then in the database
     *
     * @param json           Slideshow informations in json format
     * @param slideId        The slide's unique identifier
     * @param slideshowId    The slideshow's unique identifier
     * @param username       The user's username
     * @param bookId         The book's unique identifier
     * @return               The informations of the updated slideshow
     */
		public String UpdateSlide(String json, String slideId, String slideshowId, String username, String bookId)
		{
			// Update presentation infos
			SlideVO slidevo = JsonConvert.DeserializeObject<SlideVO>(json);
			slidevo.id = slideId;

			// Preserve distant id
			slidevo.distantId = GetDistantId(slideId);

			// Possible new file, delete the old one!
			if (slidevo.filepath != null && slidevo.filepath.Contains("\\"))
			{
				String query = "SELECT + " + SLIDE_FILENAME + " FROM " + TABLE_SLIDES
					+ " WHERE " + SLIDE_ID + " = @slideId AND " + SLIDE_FILENAME + " IS NOT NULL";

				using (var connection = new SQLiteConnection(dbHelper.connectionString))
				{
					connection.Open();

					using (SQLiteCommand command = new SQLiteCommand(query, connection))
					{
						command.Parameters.AddWithValue("@slideId", slideId);

						using (SQLiteDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
                                object val = reader.GetValue(0);

                                if (val != DBNull.Value && val != null)
								{
									// A file that cannot be deleted is ignored, and the row is
									// still rewritten with the new file name.
									try
									{
										string dataFolder = PathHelper.GetUsersDataFolder(PathHelper.GetUsersDataRootFolder());
										string oldFile = Path.Combine(dataFolder, reader.GetString(0));
										if (IsInsideFolder(dataFolder, oldFile))
										{
											File.Delete(oldFile);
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

			String result = WriteSlide(slidevo, slideshowId, username, bookId);

			return result;
		}

		public string UpdateSlide(SlideVO slide, String slideId, String slideshowId, String username, String bookId)
		{
			// Update presentation infos
			SlideVO slidevo = slide;
			slidevo.id = slideId;

			String result = WriteSlide(slide, slideshowId, username, bookId);

			return result;
		}



		/**
     * Insert or update a slide informations and put then in the database
     *
     * @param slide          The SlideVO object containing the slide's informations
     * @param slideshowId    The slideshow's unique identifier
     * @param username       The user's username
     * @param bookId         The book's unique identifier
     * @return               The informations of the updated slideshow
     */
		private String WriteSlide(SlideVO slide, String slideshowId, String username, String bookId)
		{
			// Copy the file to the folder containing the shared application data
			if (slide.filepath != null && slide.filepath.Contains("\\"))
			{
				// A filepath containing a backslash is treated as an absolute source path. The
				// file is copied under a name not yet used in the data folder, and only the bare
				// file name is stored in the row.
				string userFolder = GetNewFilePath(slide.filepath, PathHelper.GetUsersDataRootFolder());
				File.Copy(slide.filepath, userFolder);
				slide.filepath = Path.GetFileName(userFolder);
			}

			// The INSERT only creates the row when the id is new, and is otherwise ignored. The
			// UPDATE then sets every field. slide_order is not in the list, so an edit keeps the
			// slide's position; new rows start at the default 0 until UpdateSlideOrder runs.
			String query = "INSERT INTO " + TABLE_SLIDES + " (" + SLIDE_ID + "," + SLIDESHOW_ID + "," + USER_USERNAME + "," + BOOK_ID
			               + ") VALUES (@id,@slideshowId,@username,@bookId);"
			               + "UPDATE " + TABLE_SLIDES + " SET "
			               + SLIDE_DISTANT_ID + " = @distantId,"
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
					// The string "1" or "0" is stored as an integer because of the column's
					// INTEGER affinity, which LoadSlidesVO reads back as Int64.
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
			
			// Update dates for slides and slideshows
			dbHelper.UpdateLastUserDataDate(username, bookId);
			// The slideshow's date is set to the slide's own modificationDate, not to the current
			// time.
			dbHelper.slideshows.UpdateModificationDate(slideshowId, username, bookId, slide.modificationDate);

			return JsonConvert.SerializeObject(slide);
		}


		/**
     * Create the slide's file path for the users data root folder
     *
     * @param filePath  Relative current path
     * @param usersRootDataFolder  Absolute user data root folder
     * @return  Absolute path of the file to write
     */
		private string GetNewFilePath(string filePath, string usersRootDataFolder)
		{
			// Creates the folder so the returned path can be written immediately.
			String dirPath = PathHelper.GetUsersDataFolder(usersRootDataFolder);
			Directory.CreateDirectory(dirPath);

			String _filePath = Path.GetFileNameWithoutExtension(filePath); // File name
			String _extension = Path.GetExtension(filePath); // File extension

			string result = Path.Combine(dirPath, Path.GetFileName(filePath));

			int occurence = 1;
			// Picks the first free name: if photo.png exists, this tries photo_1.png, then
			// photo_2.png, and so on. The number is appended to the base name, before the
			// extension.
			while (File.Exists(result))
			{
				result = Path.Combine(dirPath, _filePath + '_' + occurence + _extension);
				occurence++;
			}

			return result;
		}



		/**
     * Returns the informations for a specific slideshow in SlidesVO format
     *
     * @param slideshowId    The slideshow's unique identifier
     * @param username       The user's username
     * @param bookId         The book's unique identifier
     * @param loadDeleted    Should the already deleted slides be loaded or not?
     * @return               Slide informations, SlidesVO object format
     */
		public SlidesVO LoadSlidesVO(String slideshowId, String username, String bookId, bool loadDeleted)
		{
			SlidesVO result = new SlidesVO();

			string query = "SELECT * FROM "
			               + TABLE_SLIDES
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
							// This cast needs a non-null integer. Both columns default to 0, so
							// rows created by WriteSlide satisfy it.
							slide.deleted = (Int64)reader[SLIDE_DELETED] == 1;
							slide.name = reader[SLIDE_NAME] as string;
							slide.type = reader[SLIDE_TYPE] as string;
							slide.sous_type = reader[SLIDE_SUBTYPE] as string;
							slide.article_type = reader[SLIDE_ARTICLE_TYPE] as string;
							slide.idref = reader[SLIDE_IDREF] as string;
							slide.url = reader[SLIDE_URL] as string;
							slide.filepath = reader[SLIDE_FILENAME] as string;
                            slide.modificationDate = (Int64)reader[SLIDE_MODIFICATION_DATE];

							result.slides.Add(slide);
						}
					}
				}
			}

			return result;
		}


		/**
     * Returns the informations for a specific slideshow as JSON
     *
     * @param slideshowId    The slideshow's unique identifier
     * @param username       The user's username
     * @param bookId         The book's unique identifier
     * @param loadDeleted    Should the already deleted slides be loaded or not?
     * @return               Slide informations, SlidesVO object format as JSON
     */
		public String LoadSlides(String slideshowId, String username, String bookId, bool loadDeleted)
		{
			string result;
			SlidesVO infos = LoadSlidesVO(slideshowId, username, bookId, loadDeleted);

			// Remove filepath if incorrect
			foreach (SlideVO si in infos.slides)
			{
				// Only the returned JSON loses a filepath whose file is missing. The database row
				// keeps the file name.
				if (si.filepath != null && !File.Exists(Path.Combine(PathHelper.GetUsersDataFolder(PathHelper.GetUsersDataRootFolder()), si.filepath)))
				{
					si.filepath = null;
				}
			}

			result = JsonConvert.SerializeObject(infos);

			return result;
		}



		/**
     * Delete a slide from the database
     *
     * @param slideId              Slide's unique identifier
     * @param username             The user's username
     * @param bookId               The book's unique identifier
     * @param usersDataRootFolder  The absolute path for user data root folder
     */
		public void DeleteSlide(string slideId, string username, string bookId, string usersDataRootFolder, bool markOnlyAsDeleted)
		{
			/// 2.6 modifications, date du jour
			var now = DateTime.UtcNow;
			// Milliseconds since the Unix epoch in UTC, floored to a whole number; for example,
			// 1.5 s after the epoch gives 1500.
			long ts = Convert.ToInt64(Math.Floor(now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds));

			if (markOnlyAsDeleted)
			{
				// Update modification date
				UpdateModificationDate(slideId, username, bookId, ts);
			}

			// Remove local data if any
			String query = "SELECT + " + SLIDE_FILENAME + " FROM " + TABLE_SLIDES
				+ " WHERE " + SLIDE_ID + " = @slideId AND " + SLIDE_FILENAME + " IS NOT NULL";

			using (var connection = new SQLiteConnection(dbHelper.connectionString))
			{
				connection.Open();

				using (SQLiteCommand command = new SQLiteCommand(query, connection))
				{
					command.Parameters.AddWithValue("@slideId", slideId);

					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
                            object val = reader.GetValue(0);

                            if (val != DBNull.Value && val != null)
							{
								try
								{
									string dataFolder = PathHelper.GetUsersDataFolder(usersDataRootFolder);
									string slideFile = Path.Combine(dataFolder, reader.GetString(0));
									if (IsInsideFolder(dataFolder, slideFile))
									{
										File.Delete(slideFile);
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

			query = "DELETE FROM " + TABLE_SLIDES + " WHERE " + SLIDE_ID + " = @id";

			// Delete if the slide has never been syncronised with the remote server
			bool syncedAlready = (GetDistantId(slideId) != null);

			// Mark as deleted or fully delete on the original database?
			if (markOnlyAsDeleted && syncedAlready)
			{
				query = "UPDATE " + TABLE_SLIDES + " SET " + SLIDE_DELETED + " = 1,"
					+ SLIDE_MODIFICATION_DATE + " = @modificationDate"
				        + " WHERE " + SLIDE_ID + " = @id";

			}

			using (var connection = new SQLiteConnection(dbHelper.connectionString))
			{
				connection.Open();

				using (SQLiteCommand command = new SQLiteCommand(query, connection))
				{
					command.Parameters.AddWithValue("@id", slideId);
					if (markOnlyAsDeleted && syncedAlready)
					{
						command.Parameters.AddWithValue("@modificationDate", ts);
					}
					command.ExecuteNonQuery();
				}
			}

			// Delete annotations
			dbHelper.annotations.deleteSlideAnnotations(slideId, username, bookId);

			// Update last data date for backup
			dbHelper.UpdateLastUserDataDate(username, bookId);
		}


		/**
     * Delete all slides from a slideshow
     *
     * @param slideshowId          Slideshow's unique identifier (or null to delete every slides from the current user)
     * @param username             The user's username
     * @param bookId               The book's unique identifier
     * @param usersDataRootFolder  The absolute path for user data root folder
     */
		public void DeleteSlides(string slideshowId, string username, string bookId, string usersDataRootFolder)
		{
			// A null slideshowId drops the slideshow filter, so every slide of this user and book
			// is deleted.
			String query = "SELECT " + SLIDE_ID + " FROM " + TABLE_SLIDES
				+ " WHERE ";

			if (slideshowId != null)
			{
				query += SLIDESHOW_ID + " = @slideshowId AND ";
			}

			query += BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

			var slidesIds = new List<String>();

			using (var connection = new SQLiteConnection(dbHelper.connectionString))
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
                            object val = reader.GetValue(0);

                            if (val != DBNull.Value && val != null)
							{
								slidesIds.Add(reader.GetString(0));
							}
						}
					}
				}
			}

			foreach (var slide in slidesIds)
			{
				// false forces a hard delete of every row, whether synced or not, and no
				// tombstones are left.
				this.DeleteSlide(slide, username, bookId, usersDataRootFolder, false);
			}

			// Update last data date for sync
			dbHelper.UpdateLastUserDataDate(username, bookId);
		}



		/**
     * Returns the informations for all slides annotations in a given slideshow as JSON
     *
     * @param slideshowId    The slideshow's unique identifier
     * @param username       The user's username
     * @param bookId         The book's unique identifier
     * @return               Slides' annotations informations, SlidesAnnotationsVO object format as JSON
     */
		public String LoadSlidesAnnotations(String slideshowId, String username, String bookId)
		{
			String result;
			SlidesAnnotationsVO infos = LoadSlidesAnnotationsVO(slideshowId, username, bookId);
			result = JsonConvert.SerializeObject(infos);

			return result;
		}


		/**
     * Returns the informations for a specific slideshow annotations in SlidesAnnotationsVO format
     *
     * @param slideshowId    The slideshow's unique identifier
     * @param username       The user's username
     * @param bookId         The book's unique identifier
     * @return               Slides' annotations informations, SlidesAnnotationsVO object format
     */
		public SlidesAnnotationsVO LoadSlidesAnnotationsVO(String slideshowId, String username, String bookId)
		{
			SlidesAnnotationsVO result = new SlidesAnnotationsVO();

			string query = "SELECT " + SLIDE_ID + " FROM " + TABLE_SLIDES
			               + " WHERE " + SLIDESHOW_ID + " = @slideshowId AND " + BOOK_ID + " = @bookId AND "
			               + USER_USERNAME + " = @username ORDER BY(" + SLIDE_ORDER + ")";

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
							SlideAnnotationsVO slide = new SlideAnnotationsVO();
							slide.id = reader[SLIDE_ID] as string;

							// This issues one annotation query per slide, and the false argument
							// is passed through unchanged.
							AnnotationsVO annotationsvo = dbHelper.annotations.loadAnnotationsVO(username, bookId, slide.id, false);
							slide.annotations = annotationsvo.annotations;

							result.slides.Add(slide);
						}
					}
				}
			}

			return result;
		}


		// >>>DBV2 Reorder slides from a JSON string
		/**
	 * Reorder slides
	 *
	 * @param json The list of slines encoded in JSON
	 * @param slideshowId The unique identifier of a slideshow
	 * @param username The username of the logged user
	 * @param bookId The unique identifier of a book
	 */
		public void ReorderSlides(String json, String slideshowId, String username, String bookId)
		{
			// Reorder the slides
			MiraTec.Model.VO.SlidesOrder slidesOrder = JsonConvert.DeserializeObject<MiraTec.Model.VO.SlidesOrder>(json);
			// Only the slideshow's date changes here; the slides' own modification dates are left
			// as they are.
			ReorderSlides(slidesOrder.order, slideshowId);

			// Update modification date of the slideshow
			dbHelper.slideshows.UpdateModificationDate(slideshowId, username, bookId, slidesOrder.modificationDate);

		}


		// <<<DBV2 Reorder slides from a list of slides ids
		/**
	 * Reorder slides using a list of IDs
	 *
	 * @param slidesOrder The list of IDs encoded in JSON
	 * @param slideshowId The unique identifier of a slideshow
	 */
		public void ReorderSlides(List<String> slidesOrder, String slideshowId)
		{
			// Positions are rewritten 1..n in list order, e.g. [a, b, c] gives a=1, b=2, c=3.
			// Slides missing from the list keep their old order value.
			int order = 1;
			foreach (String slideId in slidesOrder)
			{
				UpdateSlideOrder(slideshowId, slideId, order);
				order++;
			}
		}

		/*
     * Get the slide distant id
     *
     * @param slideId   The slide id to get information from
     * @return          The distant id for the given slide, or null if not found
     */
		private string GetDistantId(String slideId)
		{
			String query = "SELECT " + SLIDE_DISTANT_ID + " FROM " + TABLE_SLIDES
			               + " WHERE " + SLIDE_ID + " = @id";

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
                            object val = reader.GetValue(0);

                            if (val != DBNull.Value && val != null)
							{
								return reader.GetString(0);
							}
						}
					}
				}
			}

			return null;
		}


		/**
     * Update modification date
     *
     * @param slideId          The unique identifier for that slide
     * @param username      The username of the logged in user
     * @param bookId        The unique identifier of the book
     * @param modificationDate  The modification date that has to be set
     */
		public void UpdateModificationDate(String slideId, String username, String bookId, Int64 modificationDate)
		{
			// Slide handling
			String query = "UPDATE " + TABLE_SLIDES + " SET " + SLIDE_MODIFICATION_DATE + " = @modificationDate"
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

			// Parent slideshow handling
			query = "SELECT " + SLIDESHOW_ID + " FROM " + TABLE_SLIDES
				+ " WHERE " + SLIDE_ID + " = @id AND " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

			String slideshowId = null;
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
							// slide_id is the primary key, so at most one row is read here.
							slideshowId = reader.GetString(0);
						}
					}
				}
			}
			// An unknown slide leaves slideshowId null, and the parent date is not touched.
			if (slideshowId != null)
			{
				dbHelper.slideshows.UpdateModificationDate(slideshowId, username, bookId, modificationDate);
			}
		}


		/* ********* START SYNC *************** */


		/**
     * Copy slideshows data into a DB file.
     *
     * @param connection  SQLite connection opened for the appropriate target DB.
     * @param dbNamePrefix  Name of that target DB in their SQLite database.
     * @param username  Name of the user for this operation.
     * @param bookId  ID of the book for which datas must be copied.
     * @param usbDataFolder  Path to the folder to store slideshows files in the DB folder.
       */
		public void CopyToDB(SQLiteConnection connection, string dbNamePrefix, String username, String bookId, string usbDataFolder)
		{

			// SELECT * copies columns by position, so the target table must have the same column
			// order. Rows whose id already exists in the target are skipped under the target's
			// conflict rule.
			String query = "INSERT INTO " + dbNamePrefix + TABLE_SLIDES
			               + " SELECT * FROM " + TABLE_SLIDES + " WHERE " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

			using (SQLiteCommand command = new SQLiteCommand(query, connection))
			{
				command.Parameters.AddWithValue("@bookId", bookId);
				command.Parameters.AddWithValue("@username", username);
				command.ExecuteNonQuery();
			}

			// Copy slides files
			CopySlidesFiles(connection, "", dbNamePrefix, username, bookId, PathHelper.GetUsersDataRootFolder(), usbDataFolder);
		}


		/**
     * Copy slideshows data from a DB file.
     *
     * @param connection  SQLite connection opened for the appropriate target DB.
     * @param dbNamePrefix  Name of that target DB in their SQLite database.
     * @param username  Name of the user for this operation.
     * @param bookId  ID of the book for which datas must be copied.
     * @param usbDataFolder  Path to the folder to store slideshows files in the DB folder.
       */
		public void CopyFromDB(SQLiteConnection connection, string dbNamePrefix, String username, String bookId, string usbDataFolder)
		{

			// OR REPLACE lets incoming rows overwrite local rows with the same id, including
			// slide_order and deleted.
			String query = "INSERT OR REPLACE INTO " + TABLE_SLIDES
				+ " SELECT * FROM " + dbNamePrefix + TABLE_SLIDES + " WHERE " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

			using (SQLiteCommand command = new SQLiteCommand(query, connection))
			{
				command.Parameters.AddWithValue("@bookId", bookId);
				command.Parameters.AddWithValue("@username", username);
				command.ExecuteNonQuery();
			}

			// Copy slides files
			CopySlidesFiles(connection, dbNamePrefix, "", username, bookId, usbDataFolder, PathHelper.GetUsersDataRootFolder());
		}


		/**
     * Copy slide files from a DB file to the user_data folder or from a DB file to a DB file.
     *
     * @param connection  SQLite connection opened for the appropriate target DB
     * @param sourceDBNamePrefix  Name of the source DB in their SQLite database or '' for the main one
     * @param targetDBNamePrefix  Name of the target DB in their SQLite database or '' for the main one
     * @param username  Name of the user for this operation
     * @param bookId  ID of the book for which datas must be copied
     * @param sourceUsersDataRootFolder  Path to the folder to retrieve slideshows files from
     * @param targetUsersDataRootFolder  Path to the folder to copy slideshows files to
     */
		private void CopySlidesFiles(SQLiteConnection connection, string sourceDBNamePrefix, string targetDBNamePrefix, String username, String bookId, string sourceUsersDataRootFolder, string targetUsersDataRootFolder)
		{

			String query = "SELECT " + SLIDE_FILENAME + "," + SLIDE_ID + " FROM " + sourceDBNamePrefix + TABLE_SLIDES
			               + " WHERE " + SLIDE_FILENAME + " IS NOT NULL AND " + BOOK_ID + " = @bookId AND " + USER_USERNAME + " = @username";

			using (SQLiteCommand command = new SQLiteCommand(query, connection))
			{
				command.Parameters.AddWithValue("@bookId", bookId);
				command.Parameters.AddWithValue("@username", username);
				using (SQLiteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
                        object slideFilenameVal = reader.GetValue(0);
                        object slideIdVal = reader.GetValue(1);

                        if ((slideFilenameVal != DBNull.Value && slideFilenameVal != null)
                            && (slideIdVal != DBNull.Value && slideIdVal != null))
						{
							string sourceFolder = PathHelper.GetUsersDataFolder(sourceUsersDataRootFolder);
							string targetFolder = PathHelper.GetUsersDataFolder(targetUsersDataRootFolder);

							string sourceFile = Path.Combine(
								sourceFolder,
								reader.GetString(0)
								);

							string targetFile = Path.Combine(
								targetFolder,
								reader.GetString(0)
								);

							// A stored file name that resolves outside either data folder is
							// skipped, with no copy and no rename.
							if (!IsInsideFolder(sourceFolder, sourceFile) || !IsInsideFolder(targetFolder, targetFile))
							{
								continue;
							}

							// A missing source file is skipped, so the remaining copies still run.
							if (!File.Exists(sourceFile))
							{
								continue;
							}


							// The file name may contain subfolders, so the target file's own
							// directory is created.
							Directory.CreateDirectory(Path.GetDirectoryName(targetFile));

							// When the name is already taken in the target folder, a free name is
							// chosen and the copied row in the target table is pointed at it. The
							// source row keeps its original name.
							if (File.Exists(targetFile))
							{ // Duplicate files for different slides?

								string slideId = reader.GetString(1);
								targetFile = GetNewFilePath(targetFile, targetUsersDataRootFolder);

								query = "UPDATE " + targetDBNamePrefix + TABLE_SLIDES
									+ " SET " + SLIDE_FILENAME + " = @filename"
									+ " WHERE " + SLIDE_ID + " = @id";

								using (SQLiteCommand command2 = new SQLiteCommand(query, connection))
								{
									command2.Parameters.AddWithValue("@id", slideId);
									command2.Parameters.AddWithValue("@filename", Path.GetFileName(targetFile));
									command2.ExecuteNonQuery();
								}
							}

							// The source file is known to exist at this point.
							File.Copy(sourceFile, targetFile);
						}
					}
				}
			}
		}

		/* ********* END SYNC *************** */

		private static bool IsInsideFolder(string folder, string path)
		{
			try
			{
				// An empty or null folder is resolved against the current directory.
				string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
				if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					root += Path.DirectorySeparatorChar;
				}
				// The trailing separator added above stops a sibling folder from matching: with
				// root "C:\data\", the path "C:\data2\x" is rejected. The comparison ignores case,
				// matching Windows paths.
				return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				// Any path that GetFullPath cannot resolve counts as outside, so callers skip that
				// file.
				return false;
			}
		}
	}
}
