using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace ClientSideBusinessCommon.Utilitys
{
    /// <summary>
    /// Opens the local SQLite database (AppData.DbPath), creating the tables the helpers' SQL uses.
    /// </summary>
    public class DBUtility
    {
        private const string Schema =
            "CREATE TABLE IF NOT EXISTS PddMalls(MallId INTEGER, MallName TEXT, MallPwd TEXT, MallAccount TEXT, MallCookie TEXT);" +
            "CREATE TABLE IF NOT EXISTS Buyer(BuyerId TEXT, BuyerName TEXT, BuyerInfo TEXT, Cookie TEXT, Site INTEGER);" +
            "CREATE TABLE IF NOT EXISTS WeiDianMall(MallId TEXT, MallName TEXT, MallInfo TEXT, Cookie TEXT, Account TEXT, Password TEXT);";

        public static IDbConnection OpenConnection()
        {
            try
            {
                string path = Path.GetFullPath(AppData.DbPath);
                var con = new SQLiteConnection("Data Source=" + path);
                con.Open();
                con.Execute(Schema);
                return con;
            }
            catch (Exception ex)
            {
                LogUtility.RecordLog("DBUtility-OpenConnection", ex);
                return null;
            }
        }

        public static IEnumerable<T> Query<T>(string sql)
        {
            using (var con = OpenConnection())
            {
                return con.Query<T>(sql);
            }
        }

        public static bool Execute(string sql)
        {
            try
            {
                using (var con = OpenConnection())
                {
                    con.Execute(sql);
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtility.RecordLog("DBUtility-Execute", ex);
                return false;
            }
        }
    }
}
