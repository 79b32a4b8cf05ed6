/*
 * Opens the SQLite file shelf.db in a given folder, creating the folder and the file when missing,
 * and builds one model object per table, each handed this helper. Every operation opens its own
 * connection from connectionString, so the helper keeps no connection open between calls. CopyToDB
 * attaches a second shelf.db to one connection and lets each model copy its rows between the two
 * files. Per-book user-data dates and timestamps are answered by delegating to the usersBooks,
 * annotations and slideshows models.
 */
using System;
using System.Data.SQLite;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using MiraTec.Model;
using MiraTec.Model.VO;
using System.Diagnostics;

namespace MiraTec {
    public class DatabaseHelper {
        public const string TABLE_BOOKS = Model.Books.TABLE_BOOKS, TABLE_USERS = Model.Users.TABLE_USERS, TABLE_SLIDESHOWS = Model.Slideshows.TABLE_SLIDESHOWS;
        public Model.App app { get; set; }
        public Model.Preferences preferences { get; set; }
        public Model.Users users { get; set; }
        public Model.Books books { get; set; }
        public Model.BooksMetadata booksMetadata { get; set; }
        public Model.UsersBooks usersBooks { get; set; }
        public Model.Annotations annotations { get; set; }
        public Model.Slideshows slideshows { get; set; }
        public Model.Slides slides { get; set; }
        public Model.Stats stats { get; set; }

        public Model.VO.UserVO currentUser { get; set; }
        public string currentUserAuthorizationHeader { get; set; }

        /// <summary>
        /// Only FromDBToOther and FromOtherToDB change which annotation, slideshow and slide
        /// methods CopyToDB calls. None and NoneWithoutReset skip those three tables, and all four
        /// values are also passed through to usersBooks and preferences.
        /// </summary>
        public enum CopyUserData {
            None = 1,
            FromDBToOther = 2,
            FromOtherToDB = 3,
            NoneWithoutReset = 4
        }

        /// <summary>
        /// Built in the constructor as "Data Source=&lt;folder&gt;\shelf.db;Version=3;". It is used
        /// for every new connection.
        /// </summary>
        public string connectionString;

        /// <summary>
        /// Assigns connectionString before creating any model, because the models get this helper
        /// and read the string from it. previousVersion is set from app before the remaining models
        /// are constructed.
        /// </summary>
        public DatabaseHelper(string folderPath) {
            currentUser = null;
            if (!Directory.Exists(folderPath)) {
                Directory.CreateDirectory(folderPath);
            }
            string dbPath = Path.Combine(folderPath, "shelf.db");
            if (!File.Exists(dbPath)) {
                SQLiteConnection.CreateFile(dbPath);
            }
            this.connectionString = "Data Source=" + dbPath + ";Version=3;";
            app = new Model.App(this);
            previousVersion = app.GetPreviousAndUpdateVersion();
            Trace.WriteLine("Application version = " + Application.ProductVersion + " -- previous = " + previousVersion + " -- dbPath : " + dbPath);
            users = new Model.Users(this);
            books = new Model.Books(this);
            booksMetadata = new Model.BooksMetadata(this);
            usersBooks = new Model.UsersBooks(this);
            preferences = new Model.Preferences(this);
            annotations = new Model.Annotations(this);
            slideshows = new Model.Slideshows(this);
            slides = new Model.Slides(this);
            stats = new Model.Stats(this);
        }

        /// <summary>
        /// Opens a fresh connection for this single statement and disposes both command and
        /// connection afterwards. Any SQLite error reaches the caller.
        /// </summary>
        public void ExecuteNonQuery(string sql) {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString)) {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn)) {
                    cmd.ExecuteNonQuery();
                }
            }

        }

        /// <summary>
        /// Only forces a garbage collection; there is no connection field to close.
        /// </summary>
        public void Close() {
            GC.Collect();
        }

        public void UpdateLastUserDataDate(string username, string bookId) {
            this.usersBooks.SetLastUserDataDate(username, bookId);
        }

        public DateTime GetLastUserDataDate(string username, string bookId) {
            return this.usersBooks.GetLastUserDataDate(username, bookId);
        }

        /// <summary>
        /// Returns the later of the two timestamps, for example annotations 1700 and slideshows
        /// 1650 give 1700.
        /// </summary>
        public long GetLastUserDataTimestamp(string username, string bookId) {
            long annotTimestamp = this.annotations.GetLastUserDataTimestamp(username, bookId);
            long slideshowTimestamp = this.slideshows.GetLastUserDataTimestamp(username, bookId);
            return Math.Max(annotTimestamp, slideshowTimestamp);
        }

        public int previousVersion;
        /// <summary>
        /// ATTACH is scoped to one connection, so the whole copy runs on that connection. The
        /// models build SQL with the "OTHERDB." prefix to reach the attached file, here the
        /// shelf.db in usbDataFolder. Shared tables are copied first, in a fixed order.
        /// Annotations, slideshows and slides follow only when copyUserData selects a direction.
        /// </summary>
        public void CopyToDB(string usbDataFolder, string username, string bookId, CopyUserData copyUserData) {
            string attachedDatabaseName = "OTHERDB";
            using (SQLiteConnection conn = new SQLiteConnection(connectionString)) {
                conn.Open();
                string otherDbPath = Path.Combine(usbDataFolder, "shelf.db");
                // The file path is bound as a parameter; the alias is a constant concatenated into
                // the SQL.
                using (SQLiteCommand cmd = new SQLiteCommand("ATTACH DATABASE @otherDbPath AS " + attachedDatabaseName, conn)) {
                    cmd.Parameters.AddWithValue("@otherDbPath", otherDbPath);
                    cmd.ExecuteNonQuery();
                }
                string att = attachedDatabaseName + ".";
                this.app.CopyToDB(conn, att, username, bookId);
                this.users.CopyToDB(conn, att, username, bookId);
                this.books.CopyToDB(conn, att, username, bookId);
                this.booksMetadata.CopyToDB(conn, att, username, bookId);
                this.usersBooks.CopyToDB(conn, att, username, bookId, copyUserData);
                this.preferences.CopyToDB(conn, att, username, bookId, copyUserData);
                if (copyUserData == CopyUserData.FromDBToOther) {
                    this.annotations.CopyToDB(conn, att, username, bookId, usbDataFolder);
                    this.slideshows.CopyToDB(conn, att, username, bookId);
                    this.slides.CopyToDB(conn, att, username, bookId, usbDataFolder);
                } else if (copyUserData == CopyUserData.FromOtherToDB) {
                    this.annotations.CopyFromDB(conn, att, username, bookId, usbDataFolder);
                    this.slideshows.CopyFromDB(conn, att, username, bookId);
                    this.slides.CopyFromDB(conn, att, username, bookId, usbDataFolder);
                }
                // If a model throws, this DETACH is skipped, but the attachment ends when the
                // connection is disposed.
                using (SQLiteCommand cmd = new SQLiteCommand("DETACH DATABASE '" + attachedDatabaseName + "'", conn)) {
                    cmd.ExecuteNonQuery();
                }
            }


        }

    }

}
