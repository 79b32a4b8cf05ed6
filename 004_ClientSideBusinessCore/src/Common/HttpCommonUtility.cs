using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ClientSideBusinessCommon
{
    /// <summary>
    /// Calls the vendor server and reads its JSON reply; null when there is no usable reply.
    /// </summary>
    public static class HttpCommonUtility
    {
        public static T ServerPost<T>(string url, string body)
        {
            return Send<T>(url, "POST", body);
        }

        public static T ServerGet<T>(string url)
        {
            return Send<T>(url, "GET", null);
        }

        private static T Send<T>(string url, string method, string body)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                request.ContentType = "application/json";
                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            try
            {
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
            catch (WebException ex) when (ex.Response != null)
            {
                return default(T);
            }
        }
    }

    /// <summary>
    /// Appends errors to log.txt beside the program.
    /// </summary>
    public static class LogUtility
    {
        public static void RecordLog(string source, Exception ex)
        {
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + source + ": " + ex + Environment.NewLine);
            }
            catch (IOException)
            {
            }
        }
    }
}
