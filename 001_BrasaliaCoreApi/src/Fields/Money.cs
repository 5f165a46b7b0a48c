using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Fields
{
    /// <summary>
    /// An amount in the smallest unit of its currency, with the ISO currency code.
    /// </summary>
    public class Money
    {
        #region Amount

        [JsonProperty(PropertyName = @"amount")]
        public long Amount { get; set; }

        #endregion

        #region CurrencyCode

        [JsonProperty(PropertyName = @"currency_code")]
        public string CurrencyCode { get; set; }

        #endregion

        #region PrettyPrice

        /// <summary>
        /// The amount as a price such as "£12.50": the currency's symbol, then the amount with two decimals.
        /// </summary>
        [JsonIgnore]
        public string PrettyPrice => CurrencySymbol(CurrencyCode) + (Amount / 100m).ToString("0.00", CultureInfo.InvariantCulture);

        /// <summary>
        /// The symbol of an ISO currency code, e.g. "€" for EUR; the code itself when no culture
        /// knows it, and nothing for no code.
        /// </summary>
        public static string CurrencySymbol(string currencyCode)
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

        #endregion

        #region Operators

        /// <summary>
        /// Sum of the amounts in the left operand's currency.
        /// </summary>
        public static Money operator +(Money left, Money right) =>
            new Money { Amount = left.Amount + right.Amount, CurrencyCode = left.CurrencyCode ?? right.CurrencyCode };

        /// <summary>
        /// Difference of the amounts in the left operand's currency.
        /// </summary>
        public static Money operator -(Money left, Money right) =>
            new Money { Amount = left.Amount - right.Amount, CurrencyCode = left.CurrencyCode ?? right.CurrencyCode };

        #endregion
    }
}
