/*
 * Stores shop records in the PddMalls table through SQL text built in code and run by the
 * inherited Query and Execute helpers; saving inserts a new shop, or refreshes only the cookie of
 * one that already exists.
 */
using ClientSideBusinessCommon.Utilitys;
using ClientSideBusinessModels.PddModels;
using System.Collections.Generic;
using System.Linq;

namespace ClientSideBusinessCore.PddBusiness
{
    public class PddMallDbHelper : DBUtility
    {
        public static bool SavePddMall(PddMall pddMall)
        {
            if (pddMall != null)
            {
                // EXISTS yields 1 or 0, and FirstOrDefault also gives 0 if no row comes back, so
                // only 1 takes the update path.
                var r = Query<int>("SELECT EXISTS (SELECT MallId FROM PddMalls WHERE MallId = " + pddMall.MallId + ")").FirstOrDefault();
                if (r == 1)
                    return Execute("update PddMalls set MallCookie = '" + Escape(pddMall.MallCookie) + "' where MallId = " + pddMall.MallId + " ");
                else
                    return Execute("INSERT INTO PddMalls(MallId,MallName,MallPwd,MallAccount,MallCookie) VALUES(" + pddMall.MallId + ",'" + Escape(pddMall.MallName) + "','" + Escape(pddMall.MallPwd) + "','" + Escape(pddMall.MallAccount) + "','" + Escape(pddMall.MallCookie) + "')");
            }
            else
            {
                return false;
            }
        }

        public static bool DelPddMall(long shopId)
        {
            return Execute($"delete from PddMalls where MallId = {shopId}");
        }

        public static bool DelPddMallByList(List<string> shopIds)
        {
            var ids = shopIds.Select(id =>
            {
                long value;
                // Each id is parsed and re-printed as a number, so entries such as "12a" are
                // dropped from the IN list.
                return long.TryParse(id, out value) ? value.ToString() : null;
            }).Where(id => id != null);
            return Execute($"delete from PddMalls where MallId in ({string.Join(",", ids)})");
        }

        public static List<PddMall> GetAllMall()
        {
            return Query<PddMall>("select * from PddMalls").ToList();
        }

        public static string GetMallCookie(long shopId)
        {
            // Returns null when no shop has that id.
            return Query<string>($"select MallCookie from PddMalls where MallId = {shopId}").FirstOrDefault();
        }

        private static string Escape(string value)
        {
            // Doubling single quotes keeps a value inside its quoted SQL literal; null stays null
            // and concatenates as an empty string.
            return value?.Replace("'", "''");
        }
    }
}
