/*
 * Reads and writes WeiDianMall rows in a local database through Dapper. Each method opens its own
 * connection while holding AppData.SqliteLock, so calls into these methods run one at a time. Save
 * and SaveCookie pick insert or update by first calling FindMallByMallId, which enters the same
 * lock again; this works because Monitor lets the owning thread re-enter. The two reads pass
 * exceptions upward, while the three writes turn any failure into a false result.
 */
using ClientSideBusinessCommon;
using ClientSideBusinessCommon.Utilitys;
using ClientSideBusinessModels.WdMallModel;
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ClientSideBusinessCore.WdMallBusiness
{
    /// <summary>
    /// 微店商城
    /// </summary>
    public class WdMallDbHelper : DBUtility
    {
        /// <summary>
        /// 获取全部WdMall
        /// </summary>
        /// <returns></returns>
        public static List<WdMall> FindAllMalls()
        {
            List<WdMall> list = new List<WdMall>();
            try
            {
                // The lock is released in the finally block, so it is freed even when opening the
                // connection or running the query throws.
                System.Threading.Monitor.Enter(AppData.SqliteLock);
                using (var connection = OpenConnection())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(@" select * from WeiDianMall"
                        );
                    // On any failure the exception is passed on, so callers never take a failed
                    // read for an empty store.
                    list = connection.Query<WdMall>(sb.ToString()).ToList();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                System.Threading.Monitor.Exit(ClientSideBusinessCommon.AppData.SqliteLock);
            }
            // An empty table gives an empty list, not null.
            return list;
        }

        /// <summary>
        /// 保存WdMallCookie
        /// </summary>
        /// <param name="mall"></param>
        /// <returns></returns>
        public static bool SaveCookie(WdMall mall)
        {
            bool flag = false;
            // A null mall or an empty MallId returns false before the lock is taken, so no
            // connection is opened for unusable input.
            if (mall == null)
            {
                return false;
            }
            else
            {
                if (string.IsNullOrEmpty(mall.MallId))
                {
                    return false;
                }
            }
            try
            {
                System.Threading.Monitor.Enter(AppData.SqliteLock);
                using (var connection = OpenConnection())
                {
                    if (connection == null)
                    {
                        // Returning here still runs the finally block, so the lock is released.
                        return flag;
                    }
                    string insertOrUpdateSql = string.Empty;
                    // The existence check opens a second connection while this one is still open.
                    // If MallId "A" is not stored, all four columns are inserted. If it is stored,
                    // only Cookie is overwritten, and MallName and MallInfo keep their stored
                    // values.
                    insertOrUpdateSql = FindMallByMallId(mall.MallId) == null ? "insert into WeiDianMall(MallId,MallName,MallInfo,Cookie) values(@MallId,@MallName,@MallInfo,@Cookie)" : "update WeiDianMall set Cookie=@Cookie where MallId=@MallId";
                    // Execute returns the number of affected rows, so the result is true only when
                    // a row was inserted or updated.
                    flag = connection.Execute(insertOrUpdateSql, mall) > 0;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false rather than thrown.
                LogUtility.RecordLog("WdMallDbHelper-SaveCookie", ex);
            }
            finally
            {
                System.Threading.Monitor.Exit(ClientSideBusinessCommon.AppData.SqliteLock);
            }
            return flag;
        }

        /// <summary>
        /// 根据MallId查找商城
        /// </summary>
        /// <param name="mallId"></param>
        /// <returns></returns>
        public static WdMall FindMallByMallId(string mallId)
        {
            // If the query throws, the exception is passed on to the caller, so Save and
            // SaveCookie never mistake a failed lookup for a stored mall.
            WdMall wdMall = new WdMall();
            try
            {
                System.Threading.Monitor.Enter(AppData.SqliteLock);
                using (var connection = OpenConnection())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(@" select * from WeiDianMall where MallId=@MallId");
                    // QueryFirstOrDefault returns null when no row has this MallId and replaces
                    // the empty placeholder. Callers test for null to choose between insert and
                    // update.
                    wdMall = connection.QueryFirstOrDefault<WdMall>(sb.ToString(), new { MallId = mallId });
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                System.Threading.Monitor.Exit(ClientSideBusinessCommon.AppData.SqliteLock);
            }
            return wdMall;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="mall"></param>
        /// <returns></returns>
        public static bool Save(WdMall mall)
        {
            bool flag = false;
            try
            {
                System.Threading.Monitor.Enter(AppData.SqliteLock);
                // There is no null check on mall here. A null mall throws at mall.MallId, that
                // exception is caught and logged below, and the method returns false.
                using (var connection = OpenConnection())
                {
                    string insertOrUpdateSql = string.Empty;
                    // Unlike SaveCookie, the update branch overwrites every column, including
                    // Account and Password, with the values on mall.
                    insertOrUpdateSql = FindMallByMallId(mall.MallId) == null ? "insert into WeiDianMall(MallId,MallName,MallInfo,Cookie,Account,Password) values(@MallId,@MallName,@MallInfo,@Cookie,@Account,@Password)" : "update WeiDianMall set MallName=@MallName,MallInfo=@MallInfo,Cookie=@Cookie,Account=@Account,Password=@Password where MallId=@MallId";
                    flag = connection.Execute(insertOrUpdateSql, mall) > 0;
                }
            }
            catch (Exception ex)
            {
                LogUtility.RecordLog("WdMallDbHelper-Save", ex);
            }
            finally
            {
                System.Threading.Monitor.Exit(ClientSideBusinessCommon.AppData.SqliteLock);
            }
            return flag;
        }

        /// <summary>
        /// 根据MallId删除商城
        /// </summary>
        /// <param name="mall"></param>
        /// <returns></returns>
        public static bool Delete(string mall)
        {
            bool flag = false;
            try
            {
                System.Threading.Monitor.Enter(AppData.SqliteLock);
                using (var connection = OpenConnection())
                {
                    if (connection == null)
                    {
                        return flag;
                    }
                    string insertSql = "delete from WeiDianMall where MallId=@MallId";
                    // Deleting a MallId that is not stored affects zero rows and returns false.
                    flag = connection.Execute(insertSql, new { MallId = mall }) > 0;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                System.Threading.Monitor.Exit(ClientSideBusinessCommon.AppData.SqliteLock);
            }
            // Any exception in the delete is discarded without logging, so the caller sees the
            // same false as for a missing row.
            return flag;
        }
    }
}
