using System;
using System.IO;
using System.Net;

namespace weldaTix {
    internal class DownloadResult {
        public double Time { get; set; }
        public int Length { get; set; }
        public DownloadResponseResult Response { get; set; }
        public string HtmlOrError { get; set; }

        public DownloadResult(double time, DownloadResponseResult result, string text) {
            Time = time;
            Response = result;
            HtmlOrError = text;
            // Length counts the characters of HtmlOrError, so on failure it measures the message.
            Length = HtmlOrError.Length;
        }
    }

    internal class Http {
        public static DownloadResult DownloadPage(string address, bool allowAutoRedirect = false) {
            // Elapsed times are wall-clock milliseconds taken from the UTC clock.
            double startTime =
                DateTime.UtcNow.Ticks / (double) TimeSpan.TicksPerMillisecond;
            string html = "";

            try {
                HttpWebRequest req = (HttpWebRequest) WebRequest.Create(address);
                // A timeout after three seconds makes GetResponse throw, which is reported as
                // Error with the exception message.
                req.Timeout = 3 * 1000;
                req.AllowAutoRedirect = allowAutoRedirect;

                using (HttpWebResponse response = (HttpWebResponse) req.GetResponse()) {
                    // 4xx and 5xx replies throw in GetResponse. Other statuses, such as an
                    // unfollowed redirect, fall through to the Error below.
                    if (response.StatusCode == HttpStatusCode.OK) {
                        // The body is decoded as UTF-8 unless a byte order mark says otherwise.
                        using (StreamReader sr = new StreamReader(response.GetResponseStream())) {
                            html = sr.ReadToEnd();
                            return new DownloadResult(
                                DateTime.UtcNow.Ticks / (double) TimeSpan.TicksPerMillisecond - startTime,
                                DownloadResponseResult.Success,
                                html
                            );
                        }
                    }
                    return new DownloadResult(
                        DateTime.UtcNow.Ticks / (double) TimeSpan.TicksPerMillisecond - startTime,
                        DownloadResponseResult.Error,
                        response.StatusDescription
                    );
                }
            } catch (Exception e) {
                return new DownloadResult(
                    DateTime.UtcNow.Ticks / (double) TimeSpan.TicksPerMillisecond - startTime,
                    DownloadResponseResult.Error,
                    e.Message
                );
            }
        }

        public static bool DownloadFile(string webAddress, string savePath) {
            try {
                // Any existing file is removed first, and every failure becomes false.
                if (File.Exists(savePath))
                    SafeIO.DeleteFileSafely(savePath);

                using (WebClient webClient = new WebClient()) {
                    webClient.DownloadFile(webAddress, savePath);
                }

                return true;
            } catch { return false; }
        }
    }
} // end of Namespace weldaTix
