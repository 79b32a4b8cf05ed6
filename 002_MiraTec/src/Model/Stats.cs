/*
 * Keeps a queue of URL strings in the SQLite table stats: addStat appends one, loadStats reads up
 * to twenty rows with the lowest rowids, and deleteStat removes a row by the rowid that loadStats
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using MiraTec.Model;
using MiraTec.Model.VO;


namespace MiraTec.Model
{
    public class Stats 
    {

        
        private const String TABLE_STATS = "stats";

        private const String COLUMN_URL = "url";
        

        private DatabaseHelper dbHelper;

        public Stats(DatabaseHelper databaseHelper)
        {
            this.dbHelper = databaseHelper;
            CreateSchema();
      
        }

        /// <summary>
        /// The table has a single url column, and rows are identified by SQLite's implicit rowid.
        /// </summary>
        private void CreateSchema()
        {
           String SQLcmd =
                "CREATE TABLE IF NOT EXISTS " 
                + TABLE_STATS 
                + "( url            TEXT )";
           dbHelper.ExecuteNonQuery(SQLcmd);
        }

        /// <summary>
        /// Reads at most 20 rows in rowid order, each with its rowid so a caller can delete it once
        /// handled.
        /// </summary>
        public List<StatVO> loadStats()
        {
            List<StatVO> stats = new List<StatVO>();
            String requestString =
                "SELECT rowid,  url FROM stats order by rowid limit 20";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(requestString, conn))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            StatVO stat = new StatVO();
                            stat.rowId = (long)reader["rowid"];
                            stat.url = (string)reader[COLUMN_URL];
                            stats.Add(stat);
                        }
                    }
                }
            }
            return stats;
        }

        public void addStat(String url)
        {
            // VALUES without a column list works because the table has exactly one column.
            String SQLcmd = "INSERT INTO stats VALUES (@value)";

            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(SQLcmd, conn))
                {
                    command.Parameters.AddWithValue("@value", url);
                    command.ExecuteNonQuery();        
                }
            }
        }

        /// <summary>
        /// A rowid with no matching row deletes nothing and raises no error.
        /// </summary>
        public void deleteStat(long rowId)
        {

            String SQLcmd =
                "DELETE FROM stats WHERE rowid = @id";
            using (SQLiteConnection conn = new SQLiteConnection(dbHelper.connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(SQLcmd, conn))
                {
                    command.Parameters.AddWithValue("@id", rowId);

                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
