// HttpUtil: downloads the update package for FormMain (missing from the first commit; written from its caller).
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace Updater.Utils
{
    public static class HttpUtil
    {
        /// <summary>
        /// 下载文件到程序目录下的 fileName；progress(已下载, 总大小)，下载完成后调用 completed
        /// </summary>
        public static void DownloadFile(string url, string fileName, Action<long, long> progress, Action completed)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (!string.IsNullOrEmpty(AppData.ProxyIp))
            {
                request.Proxy = new WebProxy(AppData.ProxyIp);
            }

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(Path.Combine(Application.StartupPath, fileName)))
            {
                long total = response.ContentLength;
                long received = 0;
                byte[] buffer = new byte[81920];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    received += read;
                    progress?.Invoke(received, total > 0 ? total : received);
                }
            }

            completed?.Invoke();
        }
    }
}
