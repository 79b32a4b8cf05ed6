using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Iridium
{
    /// <summary>
    /// Helpers for the media sniffer and the download list: which request URLs are media streams, URL parts and
    /// parameter values, and file names for downloads.
    /// </summary>
    public static class Utils
    {
        /// <summary>Google video servers: YouTube's stream requests (videoplayback?) carry no file extension.</summary>
        public static bool IsGoogle(string url)
        {
            return HostEndsWith(url, "googlevideo.com");
        }

        /// <summary>MSN video hosts.</summary>
        public static bool IsMSN(string url)
        {
            return HostEndsWith(url, "msn.com");
        }

        static bool HostEndsWith(string url, string domain)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.Host == "")
                return false;
            var host = uri.Host.ToLowerInvariant();
            return host == domain || host.EndsWith("." + domain);
        }

        public static bool IsControlPressed()
        {
            return (Control.ModifierKeys & Keys.Control) == Keys.Control;
        }

        /// <summary>Turns on double buffering of a control (the property is protected).</summary>
        public static void DoubleBuffer(Control control)
        {
            typeof(Control).GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(control, true, null);
        }

        /// <summary>
        /// [0] is the part before '?', the rest are the "name=value" pieces of the query, in order.
        /// </summary>
        public static string[] GetUrlParts(string url)
        {
            var q = url.IndexOf('?');
            if (q < 0)
                return new[] { url };
            return new[] { url.Substring(0, q) }
                .Concat(url.Substring(q + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
        }

        /// <summary>Unescaped value of the first query parameter with this name; "" when absent.</summary>
        public static string GetUrlParamValue(string url, string name)
        {
            var part = GetUrlParts(url).Skip(1).FirstOrDefault(p => p.StartsWith(name + "="));
            return part == null ? "" : Uri.UnescapeDataString(part.Substring(name.Length + 1).Replace('+', ' '));
        }

        /// <summary>The row's title made safe as a file name (characters Windows refuses become '_').</summary>
        public static string GetValidFileName(Downloaditem item)
        {
            var name = string.IsNullOrWhiteSpace(item.Text) ? "video" : item.Text.Trim();
            foreach (var c in Path.GetInvalidFileNameChars().Concat("\\/:*?\"<>|"))
                name = name.Replace(c, '_');
            return name;
        }

        /// <summary>
        /// Extension of the URL's path, with the dot; for paths without one (YouTube's videoplayback) the subtype of
        /// the "mime" parameter, e.g. ".webm"; else "".
        /// </summary>
        public static string GetFileExtensionFromUrl(string url)
        {
            var ext = Path.GetExtension(new Uri(url).AbsolutePath);
            if (ext != "")
                return ext;
            var mime = GetUrlParamValue(url, "mime");
            return mime.Contains("/") ? "." + mime.Substring(mime.IndexOf('/') + 1) : "";
        }
    }

    /// <summary>Source of a media row; the name is the row's image key.</summary>
    public enum ItemKind { Youtube, Ted, Vimeo, Yahoo, Mp4 }

    public enum DownloadPartKind { Video, Audio }
}
