/*
 * Describes the display currencies and picks a default one from the UI culture. CurrencyChoices
 * builds a fresh list on each access, and the lookups by ticker or ticker string search that list.
 * GetDefaultCurrency maps the culture's language, or its full name, to a ticker and looks that
 * ticker up. Currency formats amounts with a localized format string found by ticker name, and two
 * currencies are equal when their tickers match.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Miner.Utils
{
    public class Currency
    {
        public CurrencyTicker Ticker { get; set; }
        public string FullName { get; set; }

        public string Symbol { get; set; }

        public Currency(CurrencyTicker ticker, string fullName, string symbol, string amountFormatString)
        {
            Ticker = ticker;
            FullName = fullName;
            Symbol = symbol;
        }

        public string FormatAmount(double amount)
        {
            // Builds the resource key from the ticker name, so USD reads "UsdAmountFormatString".
            // The amount fills the format's first placeholder.
            var format = Strings.ResourceManager.GetString(FirstCharToUpper(Ticker.ToString()) + "AmountFormatString");
            return String.Format(format, amount);
        }

        /// <summary>
        /// Uses the same format as FormatAmount but fills it with the given text, so the currency
        /// layout can be shown around a placeholder.
        /// </summary>
        public string AmountPlaceholder(String placeholder)
        {
            var format = Strings.ResourceManager.GetString(FirstCharToUpper(Ticker.ToString()) + "AmountFormatString");
            return string.Format(format, placeholder);
        }

        string FirstCharToUpper(string input)
        {
            if (String.IsNullOrEmpty(input))
                throw new ArgumentException("Null or empty string");
            // Uppercases the first character and lowercases the rest, so "BTC" becomes "Btc".
            return input.First().ToString().ToUpper() + input.Substring(1).ToLower();
        }

        /// <summary>
        /// Equality uses only the ticker, so instances from separate CurrencyChoices calls compare
        /// equal, as long as their exact runtime types match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            var that = (Currency)obj;
            return that.Ticker == Ticker;
        }
    }

    public class CurrencyUtil
    {
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns a new list of new objects on every access, so a caller that changes the list
        /// does not affect other callers.
        /// </summary>
        public static List<Currency> CurrencyChoices
        {
            get
            {
                return new List<Currency>() {
                    new Currency(CurrencyTicker.BTC, Strings.BtcFullName, "BTC", Strings.BtcAmountFormatString),
                    new Currency(CurrencyTicker.USD, Strings.UsdFullName, "$", Strings.UsdAmountFormatString),
                    new Currency(CurrencyTicker.EUR, Strings.EurFullName, "€", Strings.EurAmountFormatString),
                    new Currency(CurrencyTicker.CNY, Strings.CnyFullName, "¥", Strings.CnyAmountFormatString),
                    new Currency(CurrencyTicker.RUB, Strings.RubFullName, "₽", Strings.RubAmountFormatString),
                    new Currency(CurrencyTicker.UAH, Strings.UahFullName, "грн", Strings.UahAmountFormatString),
                    new Currency(CurrencyTicker.KZT, Strings.KztFullName, "тңг", Strings.KztAmountFormatString),
                    new Currency(CurrencyTicker.BRL, Strings.BrlFullName, "R$", Strings.BrlAmountFormatString),
                    new Currency(CurrencyTicker.MXN, Strings.MxnFullName, "Mex$", Strings.MxnAmountFormatString),
                    new Currency(CurrencyTicker.TRY, Strings.TryFullName, "₺", Strings.TryAmountFormatString),
                };
            }
        }

        public static Currency GetDefaultCurrency()
        {
            var tickerToUse = CurrencyTicker.USD;

            var currentCulture = CultureInfo.CurrentUICulture;
            // Russian, Ukrainian and Kazakh match by language in any region; since language is
            // checked first, ru-KZ gives RUB. The other currencies need the exact culture name, so
            // es-ES stays on USD.
            var languageName = GetLanguageName(currentCulture);

            if (languageName == "Russian") tickerToUse = CurrencyTicker.RUB;
            else if (languageName == "Ukrainian") tickerToUse = CurrencyTicker.UAH;
            else if (languageName == "Kazakh") tickerToUse = CurrencyTicker.KZT;
            else if (currentCulture.Name == "zh-CN") tickerToUse = CurrencyTicker.CNY;
            else if (currentCulture.Name == "tr-TR") tickerToUse = CurrencyTicker.TRY;
            else if (currentCulture.Name == "pt-BR") tickerToUse = CurrencyTicker.BRL;
            else if (currentCulture.Name == "es-MX") tickerToUse = CurrencyTicker.MXN;

            return CurrencyFromTicker(tickerToUse);
        }

        /// <summary>
        /// For a specific culture such as ru-RU the parent is the neutral ru, whose English name is
        /// "Russian".
        /// </summary>
        private static string GetLanguageName(CultureInfo cultureInfo)
        {
            // A neutral culture only exists when the CultureInfo is constructed with a 2-letter code (like ru).
            if (cultureInfo.IsNeutralCulture)
            {
                return cultureInfo.EnglishName;
            }
            else
            {
                return cultureInfo.Parent.EnglishName;
            }
        }

        public static Currency CurrencyFromTickerString(string ticker)
        {
            // Compares against the enum name, so the match is exact and case-sensitive: "usd"
            // finds nothing. When nothing matches, Find returns null.
            return CurrencyChoices.Find(x => x.Ticker.ToString() == ticker);
        }

        public static Currency CurrencyFromTicker(CurrencyTicker ticker)
        {
            // Returns null for a ticker that is not in CurrencyChoices.
            return CurrencyChoices.Find(x => x.Ticker == ticker);
        }
    }
}
