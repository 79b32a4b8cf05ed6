using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace weldaTix
{
    internal static class ListExtender
    {
        /// <summary>
        /// True when text matches any of the wildcard patterns ('*' any run, '?' one character),
        /// ignoring case. Blank patterns are skipped.
        /// </summary>
        public static bool WildcardMatch(this IEnumerable<string> patterns, string text)
        {
            foreach (string pattern in patterns)
            {
                if (string.IsNullOrWhiteSpace(pattern)) continue;
                string regex = "^" + Regex.Escape(pattern.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$";
                if (Regex.IsMatch(text, regex, RegexOptions.IgnoreCase)) return true;
            }
            return false;
        }
    }
}
