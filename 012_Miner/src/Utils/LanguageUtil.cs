/*
 * Maps the current UI culture to one of the app's supported language codes, falling back to
 * English.
 */
using System.Globalization;
using System.Threading;

namespace Miner.Utils
{
    /// <summary>
    /// Utils related to ISO 639-1 language codes.
    /// </summary>
    class LanguageUtil
    {
        /// <summary>
        /// Returns the 2-letter code of the current language.
        /// </summary>
        public static string GetCurrentLanguageCode()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            string twoLetterCode = culture.TwoLetterISOLanguageName.ToLower();
            string name = culture.Name;

            // Russian and Spanish give the bare two-letter code for any region, so es-MX gives
            // "es". Portuguese and Chinese match only the full names pt-BR and zh-CN, so pt-PT or
            // zh-TW fall back to "en".
            if (twoLetterCode == "ru" || twoLetterCode == "es")
            {
                return twoLetterCode;
            }
            else if (name == "pt-BR" || name == "zh-CN")
            {
                return name;
            }
            return "en";
        }
    }
}
