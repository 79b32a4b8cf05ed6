/*
 * Opens or creates a SQLite file named shelf.db in a given folder and builds one helper object per
 * table, each handed this instance so they share its connection string and current-user state.
 * Every query opens and disposes its own connection. The App helper is created first so the stored
 * version can be read and updated before the other helpers exist. CopyToDB attaches another
 * shelf.db under the alias OTHERDB, has each helper copy rows between the two files on that one
 * connection, then detaches it.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using System.IO;
using MiraTec.Model;
using System.Windows.Forms;
using MiraTec.Model.VO;
using System.Diagnostics;
using System.Web;
using MiraTec.Json;

namespace MiraTec
{
    public class DatabaseHelper
    {
        /// <summary>
        /// Built once in the constructor as "Data Source=&lt;folder&gt;\shelf.db;Version=3;" and
        /// used for every connection this class opens.
        /// </summary>
        public string connectionString;
        /// <summary>
        /// Holds the version returned by app.GetPreviousAndUpdateVersion during construction.
        /// </summary>
        public int previousVersion;

        public App app { get; set; }
        public Preferences preferences { get; set; }
        public Users users { get; set; }
        public Books books { get; set; }
        public BooksMetadata booksMetadata { get; set; }
        public UsersBooks usersBooks { get; set; }
        public Annotations annotations { get; set; }
        public Slideshows slideshows { get; set; }
        public Slides slides { get; set; }


        public UserVO currentUser { get; set; }
        public string currentUserAuthorizationHeader { get; set; }

        public DatabaseHelper(string folderPath)
        {
            currentUser = null; 

            // Create folder if necessary
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            // Create DB if necessary
            string dbPath = Path.Combine(folderPath, "shelf.db");
            if (!File.Exists(dbPath))
            {
                // CreateFile only makes an empty database file; no tables are created at this
                // point.
                SQLiteConnection.CreateFile(dbPath);
            }

            connectionString = "Data Source=" + dbPath + ";Version=3;";

            // Instanciation
            app = new App(this);
            // Runs before the other helpers are constructed, so the version is read and updated
            // first.
            previousVersion = app.GetPreviousAndUpdateVersion();

            Trace.WriteLine("Application version = " + Application.ProductVersion + " -- previous = " + previousVersion + " -- dbPath : " + dbPath);
            
            users = new Users(this);
            books = new Books(this);
            booksMetadata = new BooksMetadata(this);
            usersBooks = new UsersBooks(this);
            preferences = new Preferences(this);
            annotations = new Annotations(this);
            slideshows = new Slideshows(this);
            slides = new Slides(this);
        }

        public void ExecuteNonQuery(string sql)
        {
            // A new connection is opened and disposed on each call, so no connection stays open
            // between queries.
            using (SQLiteConnection cnn = new SQLiteConnection(connectionString))
            {
                cnn.Open();
                // The SQL text runs exactly as given, with no parameters bound.
                using (SQLiteCommand command = new SQLiteCommand(sql, cnn))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        public void Close()
        {
            // No connection is held by this class, so closing amounts only to forcing a garbage
            // collection.
            GC.Collect();
        }

        public void UpdateLastUserDataDate(string username, string bookId)
        {
            usersBooks.SetLastUserDataDate(username, bookId);
        }

        public DateTime GetLastUserDataDate(string username, string bookId)
        {
            return usersBooks.GetLastUserDataDate(username, bookId);
        }

        public long GetLastUserDataTimestamp(string username, string bookId)
        {
            long annotationsTimestamp = annotations.GetLastUserDataTimestamp(username, bookId);
            long slideshowsTimestamp = slideshows.GetLastUserDataTimestamp(username, bookId);

            // The latest of the two values wins, e.g. annotations 1500 and slideshows 1200 give
            // 1500.
            return Math.Max(annotationsTimestamp, slideshowsTimestamp);
        }

        /// <summary>
        /// None is 1, so FromDBToOther is 2, FromOtherToDB is 3 and NoneWithoutReset is 4.
        /// </summary>
        public enum CopyUserData { None = 1, FromDBToOther, FromOtherToDB, NoneWithoutReset };
        public void CopyToDB(string usbDataFolder, string username, string bookId, CopyUserData copyUserData)
        {
            const string dbName = "OTHERDB";

            using (SQLiteConnection cnn = new SQLiteConnection(connectionString))
            {
                cnn.Open();

                string filename = Path.Combine(usbDataFolder, "shelf.db");

                string sql = "ATTACH DATABASE @filename AS " + dbName;
                using (SQLiteCommand command = new SQLiteCommand(sql, cnn))
                {
                    // The file path is bound as a parameter, while the alias is a constant joined
                    // into the text.
                    command.Parameters.AddWithValue("@filename", filename);
                    command.ExecuteNonQuery();
                }

                string dbPrefix = dbName + ".";
                // These six copies run in every mode, and only usersBooks and preferences also
                // receive copyUserData.
                app.CopyToDB(cnn, dbPrefix, username, bookId);
                users.CopyToDB(cnn, dbPrefix, username, bookId);
                books.CopyToDB(cnn, dbPrefix, username, bookId);
                booksMetadata.CopyToDB(cnn, dbPrefix, username, bookId);
                usersBooks.CopyToDB(cnn, dbPrefix, username, bookId, copyUserData);
                preferences.CopyToDB(cnn, dbPrefix, username, bookId, copyUserData);

                // Annotations, slideshows and slides move only in the two directional modes, so
                // None and NoneWithoutReset leave them untouched.
                if (copyUserData == CopyUserData.FromDBToOther)
                {
                    annotations.CopyToDB(cnn, dbPrefix, username, bookId, usbDataFolder);
                    slideshows.CopyToDB(cnn, dbPrefix, username, bookId);
                    slides.CopyToDB(cnn, dbPrefix, username, bookId, usbDataFolder);
                }
                else if (copyUserData == CopyUserData.FromOtherToDB)
                {
                    annotations.CopyFromDB(cnn, dbPrefix, username, bookId, usbDataFolder);
                    slideshows.CopyFromDB(cnn, dbPrefix, username, bookId);
                    slides.CopyFromDB(cnn, dbPrefix, username, bookId, usbDataFolder);
                }

                // Runs on the same connection as the ATTACH, since an attached database belongs to
                // that connection alone.
                sql = "DETACH DATABASE '" + dbName + "'";
                using (SQLiteCommand command = new SQLiteCommand(sql, cnn))
                {
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
