/*
 * Stores per-book metadata as key/value rows in a SQLite table, with each value kept as JSON text.
 * Constructing the class creates the table. saveBookMetaDatas writes a book's metadatas dictionary
 * one entry at a time, and loadBookMetaData reads a book's rows back into that dictionary.
 * CopyToDB copies a book's rows into a prefixed table on a connection the caller supplies.
 */
using MiraTec.Model.VO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;

namespace MiraTec.Model
{
    public class BooksMetadata
    {
        public const string TABLE_BOOKS_METADATAS = "books_metadatas";

        public const string BOOK_ID = "book_id";
        private const string METADATA_KEY = "metadata_key";
        private const string METADATA_VALUE = "metadata_value";

        private DatabaseHelper dbHelper;

        public BooksMetadata(DatabaseHelper databaseHelper)
        {
            this.dbHelper = databaseHelper;
            // Runs on every construction; IF NOT EXISTS leaves an existing table as it is.
            this.CreateSchema();
        }

        private void CreateSchema()
        {
            string tableCreationQuery;
            // The UNIQUE pair (key, book id) with ON CONFLICT REPLACE makes a second insert of the
            // same key for the same book replace the earlier row, so saving acts as an upsert per
            // key. For example, saving {"a":1} and then {"a":2} leaves one row holding 2.
            tableCreationQuery = "CREATE TABLE IF NOT EXISTS " + TABLE_BOOKS_METADATAS
                        + " ("
                        + BOOK_ID + " TEXT NOT NULL REFERENCES " + DatabaseHelper.TABLE_BOOKS + "('" + BOOK_ID + "'),"
                        + METADATA_KEY + " TEXT,"
                        + METADATA_VALUE + " TEXT,"
                        + " UNIQUE" + " (" + METADATA_KEY + "," + BOOK_ID + ") ON CONFLICT REPLACE"
                        + ")";
            dbHelper.ExecuteNonQuery(tableCreationQuery);
        }

        /// <summary>
        /// Keys missing from the dictionary are not removed from the table, so a save only adds or
        /// replaces entries. Each entry opens its own connection and there is no transaction, so a
        /// failure partway leaves the earlier entries stored.
        /// </summary>
        public void saveBookMetaDatas(BookVO book)
        {
            // A null metadatas dictionary means there is nothing to save, so return quietly.
            if (book.metadatas == null)
            {
                return;
            }

            foreach (KeyValuePair<string, object> metadata in book.metadatas)
            {
                // The VALUES list names no columns and relies on the table's column order: book
                // id, key, value.
                string query = "INSERT INTO " + TABLE_BOOKS_METADATAS + "" + " VALUES (@id, @metadatakey, @metadatavalue)";

                using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
                {
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@id", book.id);
                        command.Parameters.AddWithValue("@metadatakey", metadata.Key);
                        // Every value is stored as JSON text, so a string keeps its quotes and a
                        // number is kept as its digits.
                        command.Parameters.AddWithValue("@metadatavalue", JsonConvert.SerializeObject(metadata.Value));
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Adds the stored entries to the existing dictionary and overwrites keys it already holds.
        /// The dictionary is created only when a usable row exists, so a book with no rows keeps a
        /// null dictionary.
        /// </summary>
        public void loadBookMetaData(BookVO book)
        {
            string query;

            query = "SELECT * FROM " + TABLE_BOOKS_METADATAS
            + " WHERE " + BOOK_ID + " = @bookId";

            using (SQLiteConnection connection = new SQLiteConnection(dbHelper.connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@bookId", book.id);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string key = reader[METADATA_KEY] as string;
                            string value = reader[METADATA_VALUE] as string;
                            if (key != null && value != null)
                            {
                                if (book.metadatas == null)
                                {
                                    book.metadatas = new Dictionary<string, object>();
                                }
                                // The untyped deserialize returns JSON values without their
                                // original .NET types, so a saved object comes back as a JSON
                                // object token.
                                book.metadatas[key] = JsonConvert.DeserializeObject(value);
                            }
                        }
                    }
                }
            }
        }

        #region Copy Methods

        /// <summary>
        /// The prefix goes directly before the table name, so it must carry its own separator.
        /// INSERT OR REPLACE lets a repeated copy overwrite matching rows in the target, and the
        /// caller must pass an open connection.
        /// </summary>
        public void CopyToDB(SQLiteConnection connection, string dbNamePrefix, string username, string bookId)
        {
            string query = "INSERT OR REPLACE INTO "
                            + dbNamePrefix + TABLE_BOOKS_METADATAS + " SELECT * FROM "
                            + TABLE_BOOKS_METADATAS
                            + " WHERE book_id = @id";

            using (SQLiteCommand command = new SQLiteCommand(query, connection))
            {
                command.Parameters.AddWithValue("@id", bookId);
                command.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
