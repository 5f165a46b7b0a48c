using System.Globalization;
using System.Linq;
using Brasalia.Core.Api.Fields;

namespace App.Platform.Utils
{
    /// <summary>
    /// Shows amounts, kept in the currency's smallest unit, as prices such as "£12.50".
    /// </summary>
    public static class MoneyHelper
    {
        /// <summary>
        /// Null for no money.
        /// </summary>
        public static string PrettyPrice1(this Money money)
        {
            return money == null ? null : GetPrettyPrice(money.Amount, money.CurrencyCode);
        }

        public static string GetPrettyPrice(long price, string currencyCode)
        {
            return GetCurrencySymbol(currencyCode) + (price / 100m).ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The symbol of an ISO currency code, e.g. "€" for EUR; the code itself when no culture
        /// knows it, and nothing for no code.
        /// </summary>
        public static string GetCurrencySymbol(string currencyCode)
        {
            if (string.IsNullOrEmpty(currencyCode))
            {
                return string.Empty;
            }

            var region = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(c => new RegionInfo(c.Name))
                .FirstOrDefault(r => r.ISOCurrencySymbol == currencyCode.ToUpperInvariant());
            return region?.CurrencySymbol ?? currencyCode;
        }
    }
}
