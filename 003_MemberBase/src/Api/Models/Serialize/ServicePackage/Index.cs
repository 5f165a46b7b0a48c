/*
 * Describes a service package as the packages index lists it. The ServicePackage.Show model
 * extends this class, so every field here is also on the detail view. It has two Money fields, and
 * GetCorrectPrice chooses between them so callers do not repeat that choice. Subscription, expiry
 * and pause settings each arrive as separate flags and values.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.ServicePackage
{
    /// <summary>
    /// A package of credits for sale.
    /// </summary>
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("logo_url")]
        public string LogoUrl { get; set; }

        [JsonProperty("price")]
        public Brasalia.Core.Api.Fields.Money Price { get; set; }

        [JsonProperty("custom_price")]
        public Brasalia.Core.Api.Fields.Money CustomPrice { get; set; }

        [JsonProperty("subscribable")]
        public bool Subscribable { get; set; }

        /// <summary>
        /// Subscribed is nullable, unlike Subscribable, so an absent subscribed field stays null
        /// rather than reading as false.
        /// </summary>
        [JsonProperty("subscribed")]
        public bool? Subscribed { get; set; }

        [JsonProperty("subscription_payment_type")]
        public PaymentType SubscriptionPaymentType { get; set; }

        [JsonProperty("service_package_services")]
        public List<ServicePackageServiceHash> ServicePackageServices { get; set; }

        [JsonProperty("disabled")]
        public bool Disabled { get; set; }

        [JsonProperty("expirable")]
        public bool Expirable { get; set; }

        [JsonProperty("expires_in")]
        public long ExpiresIn { get; set; }

        [JsonProperty("expires_period_type")]
        public ExpiresPeriodTypeEnum ExpiresPeriodType { get; set; }

        [JsonProperty("pause_allowance_enabled")]
        public bool PauseAllowanceEnabled { get; set; }

        [JsonProperty("pause_allowance_type")]
        public PauseAllowanceType PauseAllowanceType { get; set; }

        /// <summary>
        /// The limit is nullable, so it stays null when the server omits it. The enabled flag and
        /// the allowance type are separate fields.
        /// </summary>
        [JsonProperty("pause_allowance_limit")]
        public long? PauseAllowanceLimit { get; set; }

        [JsonProperty("user_visibility")]
        public List<UserVisibility.Index> UserVisibility { get; set; }

        /// <summary>
        /// The price to pay: the custom price when set, else the list price.
        /// </summary>
        public Brasalia.Core.Api.Fields.Money GetCorrectPrice()
        {
            // The ?? operator falls back to Price only when CustomPrice is null, not when its
            // amount is zero. For example, with a price of 20 and a custom price of 0, the result
            // is the 0 custom price. ToPurchaseProduct in the show model then marks that package
            // as free, because it treats an amount of 0 or less as free.
            return CustomPrice ?? Price;
        }

        public class ServicePackageServiceHash
        {
        }
    }
}
