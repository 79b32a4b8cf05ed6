/*
 * Reads and writes Buyer rows through Dapper, and each public method holds AppData.SqliteLock for
 * all of its database work, so calls from different threads run one at a time. Save and SaveCookie
 * first call FindMallByMallId to choose between an insert and an update. That lookup takes the
 * same lock again on the same thread, which Monitor allows because it is reentrant. The read
 * methods pass exceptions on to the caller, while the write methods catch them and return false.
 */
using ClientSideBusinessCommon;
using ClientSideBusinessCommon.Utilitys;
using ClientSideBusinessModels.BuyerModels;
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace ClientSideBusinessCore.BuyerBusiness
{
    /// <summary>
    /// Only static helpers; each call opens its own connection through the inherited OpenConnection
    /// and disposes it before returning.
    /// </summary>
    public class BuyerDbHelper : DBUtility
    {

        /// <summary>
        /// 按站点查询所有买家
        /// </summary>
        public static List<Buyer> FindAllBuyer(BuyerSite buyerSite)
        {
            var buyers = new List<Buyer>();
            try
            {
                Monitor.Enter(AppData.SqliteLock);
                using (var con = OpenConnection())
                {
                    StringBuilder sql = new StringBuilder();
                    // The site enum is written into the SQL as its integer value; for example, a
                    // member with value 2 gives "select * from Buyer where Site=2".
                    sql.Append(string.Format("select * from Buyer where Site={0}",(int)buyerSite));
                    buyers = con.Query<Buyer>(sql.ToString()).ToList();
                }
            }
            catch (Exception )
            {
                throw;
            }
            finally
            {
                // Exit runs even when the query throws, so the lock is released before the
                // rethrown exception reaches the caller.
                Monitor.Exit(AppData.SqliteLock);
            }
            return buyers;
        }

        public static bool SaveCookie(Buyer mall)
        {
            var result = false;
            // A null buyer or an empty BuyerId returns false without taking the lock or opening a
            // connection.
            if (mall != null)
            {
                if (!string.IsNullOrEmpty(mall.BuyerId))
                {
                    try
                    {
                        Monitor.Enter(AppData.SqliteLock);
                        using (var con = OpenConnection())
                        {
                            // When no connection is obtained the method returns false, and the
                            // finally block still releases the lock.
                            if (con == null)
                            {
                                return result;
                            }

                            string sql = String.Empty;
                            // If the buyer already exists, only the Cookie column changes, and the
                            // stored name, info and site are kept.
                            if (FindMallByMallId(mall.BuyerId) == null)
                            {
                                //插入
                                sql = "insert into Buyer(BuyerId,BuyerName,BuyerInfo,Cookie,Site) values(@BuyerId,@BuyerName,@BuyerInfo,@Cookie,@Site)";
                            }
                            else
                            {
                                //更新
                                sql = "update Buyer set Cookie=@Cookie where BuyerId=@BuyerId";
                            }
                            // Execute returns the number of affected rows, so true means at least
                            // one row was written; any exception is caught below and leaves the
                            // result false.
                            result = con.Execute(sql, mall) > 0;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Monitor.Exit(AppData.SqliteLock);
                    }
                    return result;
                }
            }
            return false;
        }

        public static Buyer FindMallByMallId(string mallId)
        {
            // If the query throws, the exception is passed on to the caller, so Save and
            // SaveCookie never mistake a failed lookup for a stored buyer.
            Buyer shop = new Buyer();
            try
            {
                Monitor.Enter(AppData.SqliteLock);
                using (var con = OpenConnection())
                {
                    StringBuilder sql = new StringBuilder();
                    sql.Append("select * from Buyer where BuyerId=@BuyerId");
                    // A null id is searched as the empty string. QueryFirstOrDefault returns null
                    // when no row matches and replaces the placeholder Buyer, so callers test for
                    // null to detect a missing row.
                    shop = con.QueryFirstOrDefault<Buyer>(sql.ToString(), new { BuyerId = mallId ?? string.Empty });
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Monitor.Exit(AppData.SqliteLock);
            }
            return shop;
        }

        public static bool Save(Buyer mall)
        {
            var result = false;
            try
            {
                Monitor.Enter(AppData.SqliteLock);
                using (var con = OpenConnection())
                {
                    string sql = String.Empty;
                    // Unlike SaveCookie, an existing row has its name, info, cookie and site all
                    // overwritten from mall.
                    if (FindMallByMallId(mall.BuyerId) == null)
                    {
                        //插入
                        sql = "insert into Buyer(BuyerId,BuyerName,BuyerInfo,Cookie,Site) values(@BuyerId,@BuyerName,@BuyerInfo,@Cookie,@Site)";
                    }
                    else
                    {
                        //更新
                        sql = "update Buyer set BuyerName=@BuyerName,BuyerInfo=@BuyerInfo,Cookie=@Cookie,Site=@Site where BuyerId=@BuyerId";
                    }
                    result = con.Execute(sql, mall) > 0;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Monitor.Exit(AppData.SqliteLock);
            }
            return result;
        }

        public static bool Delete(string mall)
        {
            var result = false;
            try
            {
                Monitor.Enter(AppData.SqliteLock);
                using (var con = OpenConnection())
                {
                    if (con == null)
                    {
                        return result;
                    }

                    string sql = "delete from Buyer where BuyerId=@BuyerId";
                    // A null id is treated as the empty string, and the result is true only when
                    // at least one row was removed, so deleting an unknown id returns false.
                    result = con.Execute(sql, new { BuyerId = mall ?? string.Empty }) > 0;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Monitor.Exit(AppData.SqliteLock);
            }
            return result;
        }


    }
}
