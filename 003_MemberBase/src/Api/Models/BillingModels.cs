/*
 * Two enums map payment flows and payment providers to the lowercase strings in their EnumMember
 * attributes. Each member has an explicit number, so stored or sent integers stay fixed if members
 * are added or reordered.
 */
using Newtonsoft.Json;
using Brasalia.Core.Api.Models.Serialize;
using System.Runtime.Serialization;

namespace Member.Base.Api.Models
{
    /// <summary>
    /// None is 0, the default for an unset field. Stripe is 3 here but 4 in PaymentProvider, and
    /// Gocardless is 4 here but 9 there, so the two enums must not be converted into each other by
    /// number.
    /// </summary>
    public enum PaymentFlow
    {
        [EnumMember(Value = "none")]
        None = 0,
        [EnumMember(Value = "redirect")]
        Redirect = 1,
        [EnumMember(Value = "api")]
        Api = 2,
        [EnumMember(Value = "stripe")]
        Stripe = 3,
        [EnumMember(Value = "gocardless")]
        Gocardless = 4,
        [EnumMember(Value = "spreedly")]
        Spreedly = 5,
    }

    public enum PaymentProvider
    {
        [EnumMember(Value = "none")]
        None = 0,
        [EnumMember(Value = "paypal")]
        Paypal = 1,
        [EnumMember(Value = "dps")]
        Dps = 2,
        [EnumMember(Value = "paychoice")]
        PayChoice = 3,
        [EnumMember(Value = "stripe")]
        Stripe = 4,
        [EnumMember(Value = "smartpay")]
        Smartpay = 5,
        [EnumMember(Value = "apple")]
        Apple = 6,
        [EnumMember(Value = "google")]
        Google = 7,
        [EnumMember(Value = "offline")]
        Offline = 8,
        [EnumMember(Value = "gocardless")]
        Gocardless = 9,
        [EnumMember(Value = "wallet")]
        Wallet = 10,
        [EnumMember(Value = "spreedly_test")]
        SpreedlyTest = 11,
        [EnumMember(Value = "spreedly_globalpayments")]
        SpreedlyGlobalpayments = 12,
        [EnumMember(Value = "cash")]
        Cash = 13,
        [EnumMember(Value = "atlantic_net")]
        AtlanticNet = 14,
    }
}
