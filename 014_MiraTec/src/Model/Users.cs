/*
 * Keeps user accounts in a SQLite users table and ties them to the book helpers on DatabaseHelper.
 * The constructor creates the table if needed. saveUser turns JSON into a UserVO, writes the row,
 * drops books with repeated ids, and saves the user's book links and books. loadUser finds a row
 * by username and password and loads the same book data. Both set dbHelper.currentUser on success,
 * and CopyToDB copies one user's row into another database on a caller-supplied connection.
 */
using MiraTec.Model.VO;
using Newtonsoft.Json;
using System.Data.SQLite;

namespace MiraTec.Model {
    public class Users {
        public const string TABLE_USERS = "users";
        public const string USER_USERNAME = "user_username";
        public const string ACCESS_TOKEN_TAG = "access_token:";
        const string USER_PASSWORD = "user_password";
        const string USER_LASTNAME = "user_lastname";
        const string USER_FIRSTNAME = "user_firstname";
        const string USER_EMAIL = "user_email";

        DatabaseHelper dbHelper;

        public Users(DatabaseHelper databaseHelper)
        {
            dbHelper = databaseHelper;
            CreateSchema ();
        }

        void CreateSchema() {
			// ON CONFLICT REPLACE on the primary key turns the plain INSERT in saveUser into an
			// upsert, so saving an existing username replaces its row. The column order here is
			// what the positional VALUES list and CopyToDB's SELECT * depend on.
			string sql = "CREATE TABLE IF NOT EXISTS " + TABLE_USERS + " ("
				+ USER_USERNAME + " TEXT NOT NULL PRIMARY KEY ON CONFLICT REPLACE,"
				+ USER_PASSWORD + " TEXT NOT NULL,"
				+ USER_LASTNAME + " TEXT,"
				+ USER_FIRSTNAME + " TEXT,"
				+ USER_EMAIL + " TEXT)";
            dbHelper.ExecuteNonQuery(sql);
        }

		public UserVO saveUser(string json, string password) {
			UserVO user = JsonConvert.DeserializeObject<UserVO> (json);
			// The password argument overrides any password in the JSON.
			user.password = password;

			string sql = "INSERT INTO " + TABLE_USERS + " VALUES (@username,@userpassword,@lastname,@firstname,@email)";
			using (var connection = new SQLiteConnection (dbHelper.connectionString)) {
				connection.Open ();
				using (var command = new SQLiteCommand (sql, connection)) {
					command.Parameters.AddWithValue ("@username", user.username);
                    command.Parameters.AddWithValue("@userpassword", user.password);
					command.Parameters.AddWithValue ("@lastname", user.lastname);
					command.Parameters.AddWithValue ("@firstname", user.firstname);
					command.Parameters.AddWithValue ("@email", user.email);
					command.ExecuteNonQuery ();
				}
            }


            // remove duplicates books
            var discardedBooks = new System.Collections.Generic.List<BookVO>();
            var bookIds = new System.Collections.Generic.List<string>();
            // Keeps the first book for each id; for ids a, b, a the third entry is discarded and
            // books becomes a, b.
            foreach (var book in user.books)
            {
                if (bookIds.Contains(book.id))
                {
                    discardedBooks.Add(book);
                }
                else
                {
                    bookIds.Add(book.id);
                }
            }
            foreach (var book in discardedBooks)
            {
                // BookVO does not override Equals, so Remove finds the discarded instance itself,
                // not the first book sharing its id.
                user.books.Remove(book);
            }

            //save user and book
            dbHelper.usersBooks.saveUsersBooks (user);
			// Runs on the deduplicated list, as does the link save just above.
			dbHelper.books.saveBooks (user.books);

            dbHelper.currentUser = user;

            string userJson = JsonConvert.SerializeObject(user);
			return user;
		}

        public UserVO loadUser(string username, string password) {
            string userJson = null;

            // The username comparison ignores case, while the password must match exactly.
            string sql = "SELECT * FROM " + TABLE_USERS + " WHERE " +
				USER_USERNAME + " COLLATE NOCASE = @username AND " +
                USER_PASSWORD + " = @password";

			UserVO user = null;

			using (var connection = new SQLiteConnection(dbHelper.connectionString))
			{
				connection.Open();
				using (var command = new SQLiteCommand(sql, connection))
				{
					command.Parameters.AddWithValue("@username", username);
                    command.Parameters.AddWithValue("@password", password);

					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						// If several rows match, for example Ann and ann, which the case-sensitive
						// primary key allows, the last one read wins.
						while (reader.Read())
						{
							user = new UserVO();
							user.username = (string)reader[USER_USERNAME];
							user.password = (string)reader[USER_PASSWORD];
							// These columns may be NULL; as string turns the DBNull into null
							// instead of throwing.
							user.lastname = reader[USER_LASTNAME] as string;
							user.firstname = reader[USER_FIRSTNAME] as string;
							user.email = reader[USER_EMAIL] as string;
						}
					}
				}
			}

			// No match returns null without touching books or currentUser.
			if (user != null) {
				dbHelper.usersBooks.loadUsersBooks (user);
				dbHelper.books.loadBooks (user.books);
                dbHelper.currentUser = user;
				userJson = JsonConvert.SerializeObject (user);
			}

            return user;
        }

		public void CopyToDB (SQLiteConnection connection, string dbNamePrefix, string username, string bookId)
		{
			// dbNamePrefix is concatenated directly, so it must carry its own separator: other.
			// targets other.users. SELECT * relies on the target having the same column order.
			string sql = "INSERT INTO " + dbNamePrefix + TABLE_USERS + " SELECT * FROM " + TABLE_USERS + " WHERE " +
				USER_USERNAME + " = @username";

			// Runs on the caller's connection, which must already be open and is left open.
			using (var command = new SQLiteCommand (sql, connection)) {
				command.Parameters.AddWithValue ("@username", username);
				command.ExecuteNonQuery ();
			}
		}
	}
}
