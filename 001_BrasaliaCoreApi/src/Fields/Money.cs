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
