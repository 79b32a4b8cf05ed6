using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using WeiboSafe.com.bellatia.weibosafe.bean;

namespace WeiboSafe.com.bellatia.weibosafe.utils
{
    /// <summary>
    /// HTTP calls to Weibo and the vendor server with Referer and Cookie headers; no answer gives "err_TimeOut".
    /// </summary>
    internal static class MyHttpClient
    {
        public const string TimeOut = "err_TimeOut";
        public static int timeoutMs = 15000;

        public static string doHttpGet(string url, string referer, string cookie, bool allowRedirect, int tryTimes)
        {
            return send(url, "GET", null, referer, cookie, allowRedirect, tryTimes);
        }

        public static string doPostData(string url, List<FormBean> form, string referer, string cookie, bool allowRedirect, int tryTimes)
        {
            var body = new StringBuilder();
            foreach (FormBean field in form)
            {
                if (body.Length > 0) body.Append('&');
                body.Append(Uri.EscapeDataString(field.Key ?? "")).Append('=').Append(Uri.EscapeDataString(field.Value ?? ""));
            }
            return send(url, "POST", body.ToString(), referer, cookie, allowRedirect, tryTimes);
        }

        public static bool doDownLoadFile(string url, string filePath)
        {
            try
            {
                using (var client = new WebClient())
                    client.DownloadFile(url, filePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string send(string url, string method, string body, string referer, string cookie, bool allowRedirect, int tryTimes)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = method;
                    request.Timeout = timeoutMs;
                    request.ReadWriteTimeout = timeoutMs;
                    request.AllowAutoRedirect = allowRedirect;
                    if (!string.IsNullOrEmpty(referer)) request.Referer = referer;
                    if (!string.IsNullOrEmpty(cookie)) request.Headers[HttpRequestHeader.Cookie] = cookie;
                    if (body != null)
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(body);
                        request.ContentType = "application/x-www-form-urlencoded";
                        request.ContentLength = bytes.Length;
                        using (Stream stream = request.GetRequestStream())
                            stream.Write(bytes, 0, bytes.Length);
                    }
                    using (var response = request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                        return reader.ReadToEnd();
                }
                catch (WebException e)
                {
                    if (e.Response != null)
                        using (var reader = new StreamReader(e.Response.GetResponseStream(), Encoding.UTF8))
                            return reader.ReadToEnd();
                    // No answer at all (time-out, refused, unknown host) counts as a time-out.
                    if (i + 1 >= tryTimes) return TimeOut;
                }
            }
        }
    }

    /// <summary>
    /// Reads the vendor server's reply {stat, msg, data}.
    /// </summary>
    internal static class JsonTools
    {
        public static RetMsgBean toRetMsgBean(string json)
        {
            LitJson.JsonData reply = LitJson.JsonMapper.ToObject(json);
            var bean = new RetMsgBean { Stat = int.Parse(reply["stat"].ToString()) };
            if (reply.ContainsKey("msg") && reply["msg"] != null) bean.Msg = reply["msg"].ToString();
            if (reply.ContainsKey("data") && reply["data"] != null) bean.Data = reply["data"].ToJson();
            return bean;
        }
    }

    internal static class DataGridViewExtensions
    {
        /// <summary>Sets the grid's protected DoubleBuffered property.</summary>
        public static void SetDoubleBuffered(this System.Windows.Forms.DataGridView grid, bool value)
        {
            typeof(System.Windows.Forms.Control).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(grid, value, null);
        }
    }
}
