/*
 * Keeps a few application-wide string values in a two-column key/value table, reached through the
 * shared DatabaseHelper, whose connection string every call uses to open its own short-lived
 * connection. The constructor creates the table first, so later reads and writes can assume it
 * exists. Four properties read their value once and then cache it, and every set writes through to
 * the table. GetPreviousAndUpdateVersion compares the stored version with the running product
 * version and advances the stored value. CopyToDB duplicates every row into a prefixed table on a
 * connection the caller supplies.
 */
using MiraTec.Properties;
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Diagnostics;
using System.Windows.Forms;

namespace MiraTec.Model
{
    public class App
    {
        private const string TABLE_APP = "app";
        private const string COLUMN_KEY = "key";
        private const string COLUMN_VALUE = "value";

        private const string KEY_EDITORID = "editorId";
        private const string KEY_METADATAS = "metadatas";
        private const string KEY_USBID = "usbId";
        private const string KEY_USBUSERNAME = "usbUsername";
        private const string KEY_VERSION = "version";
        private const string KEY_STANDALONE_VERSION = "standaloneVersion";

        private string _editorId;
        private string _metadatas;
        private string _usbId;
        private string _usbUsername;

        private DatabaseHelper dbHelper;

        public App(DatabaseHelper databaseHelper)
        {
            dbHelper = databaseHelper;
            CreateSchema();
        }

        private void CreateSchema()
        {
            // ON CONFLICT REPLACE on the key makes the plain INSERT in WriteValue act as an
            // upsert: writing an existing key replaces the old row with the new value.
            string query = "CREATE TABLE IF NOT EXISTS app ( key TEXT PRIMARY KEY ON CONFLICT REPLACE, value TEXT)";
            dbHelper.ExecuteNonQuery(query);
        }

        private string ReadValue(string key)
        {
            string query = "SELECT value FROM app WHERE key = @key";
            string result = null;

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@key", key);

                    using (var reader = command.ExecuteReader())
                    {
                        // Returns the value of the first matching row; with no row the loop never
                        // runs and null comes back, and a NULL column also gives null through the
                        // as-cast.
                        while (reader.Read())
                        {
                            return reader[COLUMN_VALUE] as string;
                        }
                    }
                }
            }

            return result;

        }

        private void WriteValue(string key, string value)
        {
            string query = "INSERT INTO app VALUES (@key,@value)";

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@key", key);
                    command.Parameters.AddWithValue("@value", value);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Only a null cache field triggers a database read, so a key with no row is queried again
        /// on every get; the setter updates the cache and the table together.
        /// </summary>
        public String EditorId { get { if (_editorId == null) { _editorId = ReadValue(KEY_EDITORID); } return _editorId; } set { _editorId = value; WriteValue(KEY_EDITORID, value); } }
        public String Metadatas { get { if (_metadatas == null) { _metadatas = ReadValue(KEY_METADATAS); } return _metadatas; } set { _metadatas = value; WriteValue(KEY_METADATAS, value); } }
        public String USBId { get { if (_usbId == null) { _usbId = ReadValue(KEY_USBID); } return _usbId; } set { _usbId = value; WriteValue(KEY_USBID, value); } }
        public String USBUsername { get { if (_usbUsername == null) { _usbUsername = ReadValue(KEY_USBUSERNAME); } return _usbUsername; } set { _usbUsername = value; WriteValue(KEY_USBUSERNAME, value); } }
        

        public int GetPreviousAndUpdateVersion()
        {
             // The shared version key is the default source of the previous version.
             string previousVersionStr = ReadValue(KEY_VERSION);

            // Only a standalone install on a writable location uses its own version key, which
            // takes precedence over the shared one when it holds a non-empty value.
            if (Properties.Settings.Default.ModeStandalone && !PathHelper.IsStandaloneRunningOnReadOnlyPart())
            {
                string otherVersion = ReadValue(KEY_STANDALONE_VERSION);
                if(otherVersion != null && otherVersion != "")
                {
                    previousVersionStr = otherVersion;
                }
            }

            int previousVersion = 0;
            if (previousVersionStr != null && previousVersionStr != "")
            {
                // int.Parse throws on a stored value that is not a whole number; a missing or
                // empty value leaves the previous version at 0.
                previousVersion = int.Parse(previousVersionStr);
            }

            // get app version
            var version = Application.ProductVersion.Split('.');
            // Packs major.minor.build into one comparable integer, e.g. product version 2.4.1
            // gives 2*1000000 + 4*1000 + 1 = 2004001; fewer than three dot-separated parts would
            // throw here.
            int v = 1000000 * int.Parse(version[0]) + 1000 * int.Parse(version[1]) + int.Parse(version[2]);
            if (v > previousVersion)
            {
                int sharedVersion;
                // The shared key is re-read and only ever raised, so a standalone copy whose own
                // previous version is older cannot lower a newer shared value.
                if (!int.TryParse(ReadValue(KEY_VERSION), out sharedVersion) || v > sharedVersion)
                {
                    WriteValue(KEY_VERSION, v.ToString());
                }
                if (Properties.Settings.Default.ModeStandalone && !PathHelper.IsStandaloneRunningOnReadOnlyPart())
                {
                    WriteValue(KEY_STANDALONE_VERSION, v.ToString());
                }
            }

            Trace.WriteLine("current version : " + v + " -- previousVersion : " + (previousVersionStr!=null? previousVersionStr : "not found"));
            // Returns the version found before this call, 0 when none was stored; the current
            // version is only logged and saved.
            return previousVersion;
        }

        public void CopyToDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId)
        {
            // The prefix is pasted into the SQL text ahead of the table name; the caller's
            // connection is used as given and is neither opened nor disposed here.
            using (SQLiteCommand command = new SQLiteCommand("INSERT INTO " + dbNamePrefix + "app SELECT * FROM app", connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
