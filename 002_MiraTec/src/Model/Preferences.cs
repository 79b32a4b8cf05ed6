/*
 * Keeps user preferences as key/value rows whose values are JSON fragments, so that all of them
 * can be read back as one JSON object. savePreference splits an incoming JSON object into rows,
 * loadPreferences joins all rows back into an object string, and loadPreference returns one raw
 * fragment. updateMode and updateContext write fixed entries in the same form. CopyToDB copies
 * rows into a prefixed table on a connection the caller supplies.
 */
using MiraTec.Download;
using MiraTec.Model.VO;
using MiraTec.Properties;
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiraTec.Model
{
    public class Preferences
    {
        private const string TABLE_PREFERENCES = "preferences";
        private const string COLUMN_KEY = "key";
        private const string COLUMN_VALUE = "value";

        private DatabaseHelper dbHelper;

        public Preferences(DatabaseHelper databaseHelper)
        {
            dbHelper = databaseHelper;
            CreateSchema();
        }

        private void CreateSchema()
        {
            // ON CONFLICT REPLACE makes every INSERT in this class overwrite the row of an
            // existing key.
            string query = "CREATE TABLE IF NOT EXISTS preferences ( key TEXT PRIMARY KEY ON CONFLICT REPLACE, value TEXT)";
            dbHelper.ExecuteNonQuery(query);
        }

        public string loadPreference(string key)
        {
            string query = "SELECT value FROM preferences WHERE key = @key";
            string result = null;

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@key", key);

                    using (var reader = command.ExecuteReader())
                    {
                        // Returns the raw stored JSON, so a string preference comes back with its
                        // quotes; a missing key or a NULL value gives null.
                        while (reader.Read())
                        {
                            var value = reader.GetValue(0);
                            if (value != DBNull.Value && value != null)
                            {
                                return reader.GetString(0);
                            }
                        }
                    }
                }
            }

            return result;
        }

        public string loadPreferences()
        {
            string result = "{";
            string query = "SELECT * FROM preferences";

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Adds a comma before every entry except the first; an empty table
                            // yields {}.
                            if (result != "{")
                            {
                                result += ",";
                            }
                            // Keys are quoted but not escaped and values are inserted raw, so the
                            // result is valid JSON only while every stored value is itself valid
                            // JSON, as savePreference, updateMode and updateContext write it.
                            result += "\"" + reader[COLUMN_KEY].ToString() + "\":" + reader[COLUMN_VALUE].ToString();
                        }
                    }
                }
            }

            result += "}";
            return result;
        }

        public void savePreference(string json)
        {
            // Throws unless the text is a JSON object; only top-level properties become rows, and
            // nested objects or arrays are stored whole as compact JSON.
            JObject preferences = JObject.Parse(json);
            foreach (var property in preferences)
            {
                string key = property.Key;
                string value = property.Value.ToString(Newtonsoft.Json.Formatting.None);

                // Each property gets its own connection and statement with no transaction, so a
                // failure partway through leaves the earlier properties saved.
                string query = "INSERT INTO preferences VALUES (@key,@value)";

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
        }

        public void updateMode()
        {
            // Quoted so that the stored value is a JSON string; USB is checked first and wins when
            // both modes are set, and Default is kept when neither is set.
            var mode = "\"Default\"";
            if (MiraTec.Properties.Settings.Default.ModeUSB)
            {
                mode = "\"USB\"";
            }
            else if (MiraTec.Properties.Settings.Default.ModeStandalone)
            {
                mode = "\"Standalone\"";
            }
            string query = "INSERT INTO preferences VALUES (@key,@value)";

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@key", "mode");
                    command.Parameters.AddWithValue("@value", mode);
                    command.ExecuteNonQuery();
                }
            }
        }

        public void updateContext()
        {
            string query = "INSERT INTO preferences VALUES (@key,@value)";

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@key", "context");
                    // Always writes the same quoted JSON string.
                    command.Parameters.AddWithValue("@value", "\"win7\"");
                    command.ExecuteNonQuery();
                }
            }
        }

        public void CopyToDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId, DatabaseHelper.CopyUserData copyUserData)
        {
            var query = "INSERT INTO " + dbNamePrefix + "preferences SELECT * FROM preferences";
            // With CopyUserData.None only the last_user_auth_token row is copied; any other value
            // copies every preference.
            if (copyUserData == DatabaseHelper.CopyUserData.None)
            {
                query = "INSERT INTO " + dbNamePrefix + "preferences SELECT * FROM preferences WHERE key = 'last_user_auth_token'";
            }
            using (SQLiteCommand command = new SQLiteCommand(query, connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
