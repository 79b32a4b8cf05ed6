using System.Text;

namespace WeiboSafe.com.bellatia.weibosafe.service
{
    internal static class WeiboHelper
    {
        private const string Digits = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Turns a post's numeric id into the short code of its link: from the right, each group of
        /// 7 digits becomes base 62, padded to 4 characters except the leftmost group.
        /// </summary>
        public static string Id2Mid(string id)
        {
            var mid = new StringBuilder();
            for (int end = id.Length; end > 0; end -= 7)
            {
                int start = end - 7 < 0 ? 0 : end - 7;
                long value = long.Parse(id.Substring(start, end - start));
                var group = new StringBuilder();
                do
                {
                    group.Insert(0, Digits[(int)(value % 62)]);
                    value /= 62;
                } while (value > 0);
                if (start > 0)
                    while (group.Length < 4) group.Insert(0, '0');
                mid.Insert(0, group);
            }
            return mid.ToString();
        }
    }
}
