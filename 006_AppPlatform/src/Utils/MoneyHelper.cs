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
        public static string GetPrettyPrice(this Money money)
        {
            return money?.PrettyPrice;
        }

        public static string GetPrettyPrice(long price, string currencyCode)
        {
            return new Money { Amount = price, CurrencyCode = currencyCode }.PrettyPrice;
        }

        /// <summary>
        /// The symbol of an ISO currency code (<see cref="Money.CurrencySymbol"/>).
        /// </summary>
        public static string GetCurrencySymbol(string currencyCode)
        {
            return Money.CurrencySymbol(currencyCode);
        }
    }
}
