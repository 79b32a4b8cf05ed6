/*
 * Static helpers that call the server through HttpCommonUtility and read the ResponseBase
 * envelope, where code 200 means success. The three account methods return a bool and put either
 * the server's message or a fixed text (when no response arrived) into errMsg. When they throw,
 * they log the exception and return false with errMsg left empty. A successful login stores the
 * returned user in AppData.LoginUser for the rest of the program. GetServiceTime and GetAllShop
 * have no catch, so exceptions from the HTTP call reach their callers.
 */
using ClientSideBusinessCommon;
using ClientSideBusinessCommon.Utilitys;
using ClientSideBusinessModels.PddModels;
using ClientSideBusinessModels.ServerModels.BaseHttpModels;
using ClientSideBusinessModels.ServerModels.Models;
using ClientSideBusinessModels.ServerModels.ResponseModels;
using System;
using System.Collections.Generic;

namespace ClientSideBusinessCore.ServerBusiness
{
    public class CloudUtility
    {
        // login
        public static bool UserLogin(string url,out string errMsg)
        {
            bool result = false;
            errMsg = string.Empty;
            try
            {
                var data = HttpCommonUtility.ServerPost<ResponseBase<User>>(url, "");
                if (data != null)
                {
                    // A 200 code with null data counts as a failure, so AppData.LoginUser is only
                    // ever replaced by a non-null user.
                    if (data.code == 200 && data.data!=null)
                    {
                        AppData.LoginUser = data.data;
                        result = true;
                    }
                    else
                        errMsg = data.message ?? "";
                }
                else
                {
                    errMsg = "服务器响应失败";
                }
            }
            catch (Exception ex)
            {
                // After an exception errMsg stays empty, just as it does when the server sends no
                // message, so errMsg alone cannot tell these cases apart.
                LogUtility.RecordLog("SysLogin-UserLogin", ex);
            }
            return result;
        }

        public static bool UserRegister(string url,out string errMsg)
        {
            bool result = false;
            errMsg = string.Empty;
            try
            {
                // Registration fails here without any request when AppData.ProxyCode is null or
                // empty.
                if (AppData.ProxyCode == null || string.IsNullOrEmpty(AppData.ProxyCode))
                {
                    errMsg = "注册码错误";
                    return result;
                }
                var data = HttpCommonUtility.ServerPost<ResponseBase<object>>(url,"");
                if (data != null)
                {
                    if (data.code == 200)
                        result = true;
                    else
                        errMsg = data.message ?? "";
                }
                else
                {
                    errMsg = "服务器响应失败";
                }
            }
            catch (Exception ex)
            {
                LogUtility.RecordLog("SysLogin-UserRegister", ex);
            }
            return result;
        }

        public static bool GetVerifyCode(string url,out string errMsg)
        {
            bool result = false;
            errMsg = string.Empty;
            try
            {
                // As in registration, only the code is checked and any returned data is ignored.
                var data = HttpCommonUtility.ServerGet<ResponseBase<object>>(url);
                if (data != null)
                {
                    if (data.code == 200)
                    {
                        result = true;
                    }
                    else
                        errMsg = data.message ?? "";
                }
                else
                {
                    errMsg = "服务器响应失败";
                }
            }
            catch (Exception ex)
            {
                LogUtility.RecordLog("SysLogin-GetVerifyCode", ex);
            }
            return result;
        }

        public static long GetServiceTime()
        {
            // The request URL is built from AppData.WebSite with a fixed http scheme. The
            // envelope's timestamp field is read, not data, and 0 means no response came back.
            var data = HttpCommonUtility.ServerPost<ResponseBase<long>>("http://"+AppData.WebSite + "/time", "");
            if (data != null)
                return data.timestamp;
            return 0;
        }

        public static List<PddMall> GetAllShop(out string errMsg)
        {
            errMsg = "";
            List<PddMall> shoplist = new List<PddMall>();
            // An empty list, never null, is returned on every failure, so errMsg is the only
            // failure signal. A 200 response with null data yields an empty list and no error.
            var data = HttpCommonUtility.ServerGet<ResponseBase<List<PddMall>>>(AppData.ServerMall);
            if (data != null)
            {
                if (data.code != 200)
                    errMsg = "获取失败";
                else if (data.data != null)
                    shoplist.AddRange(data.data);
            }
            else
            {
                errMsg = "服务器暂时无法处理请求";
            }
            return shoplist;
        }
    }
}
