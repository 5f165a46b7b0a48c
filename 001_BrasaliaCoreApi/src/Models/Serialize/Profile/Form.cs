/*
 * Holds the signed-in user's profile as read from and written to JSON, and extends ResponseMessage
 * so the same object serves as the reply. Besides plain fields it carries a billing address (Title
 * through MobileNo) and a separate ShippingAddress. The shipping methods share the private
 * _previousShippingAddress. SetBillingAddressAsShipping saves a copy of the current shipping
 * address before overwriting it with the billing fields, and RestorePreviousShippingAddress copies
 * that copy back, so Set must run before Restore for anything to come back. Both call
 * PopulateShippingAddress first, so ShippingAddress is not null when they copy into it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.Profile
{
    /// <summary>
    /// The signed-in user's profile (/users/profile).
    /// </summary>
    public class Form : ResponseMessage
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Locale

        [JsonProperty(PropertyName = @"locale")]
        public string Locale { get; set; }

        #endregion

        #region DefaultLocationId

        /// <summary>
        /// Default and home location are separate nullable ids; either is null when the reply gives
        /// no value.
        /// </summary>
        [JsonProperty(PropertyName = @"default_location_id")]
        public long? DefaultLocationId { get; set; }

        #endregion

        #region HomeLocationId

        [JsonProperty(PropertyName = @"home_location_id")]
        public long? HomeLocationId { get; set; }

        #endregion

        #region WalletEnabled

        /// <summary>
        /// Nullable, so an absent wallet_enabled stays null instead of reading as false.
        /// </summary>
        [JsonProperty(PropertyName = @"wallet_enabled")]
        public bool? WalletEnabled { get; set; }

        #endregion

        #region LinkedClients

        /// <summary>
        /// Null rather than empty when the key is missing.
        /// </summary>
        [JsonProperty(PropertyName = @"linked_clients")]
        public List<Client.Index> LinkedClients { get; set; }

        #endregion

        #region Title

        /// <summary>
        /// Title through MobileNo are the billing fields that SetBillingAddressAsShipping copies
        /// into ShippingAddress; PhoneNo and WorkNo are not copied.
        /// </summary>
        [JsonProperty(PropertyName = @"title")]
        public string Title { get; set; }

        #endregion

        #region Name

        [JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion

        #region Address1

        [JsonProperty(PropertyName = @"address1")]
        public string Address1 { get; set; }

        #endregion

        #region Address2

        [JsonProperty(PropertyName = @"address2")]
        public string Address2 { get; set; }

        #endregion

        #region Address3

        [JsonProperty(PropertyName = @"address3")]
        public string Address3 { get; set; }

        #endregion

        #region Town

        [JsonProperty(PropertyName = @"town")]
        public string Town { get; set; }

        #endregion

        #region Postcode

        [JsonProperty(PropertyName = @"postcode")]
        public string Postcode { get; set; }

        #endregion

        #region CountryId

        [JsonProperty(PropertyName = @"country_id")]
        public long? CountryId { get; set; }

        #endregion

        #region MobileNo

        [JsonProperty(PropertyName = @"mobile_no")]
        public string MobileNo { get; set; }

        #endregion

        #region PhoneNo

        [JsonProperty(PropertyName = @"phone_no")]
        public string PhoneNo { get; set; }

        #endregion

        #region WorkNo

        [JsonProperty(PropertyName = @"work_no")]
        public string WorkNo { get; set; }

        #endregion

        #region Sex

        [JsonProperty(PropertyName = @"sex")]
        public bool? Sex { get; set; }

        #endregion

        #region Dob

        [JsonProperty(PropertyName = @"dob")]
        public DateTime? Dob { get; set; }

        #endregion

        #region Image

        [JsonProperty(PropertyName = @"image")]
        public Fields.Attachment Image { get; set; }

        #endregion

        #region CoverPhoto

        [JsonProperty(PropertyName = @"cover_photo")]
        public Fields.Attachment CoverPhoto { get; set; }

        #endregion

        #region CreditCard

        [JsonProperty(PropertyName = @"credit_card")]
        public CreditCard.Index CreditCard { get; set; }

        #endregion

        #region IsBookingBanned

        /// <summary>
        /// A plain bool that defaults to false when absent, while the strike fields beside it are
        /// nullable.
        /// </summary>
        [JsonProperty(PropertyName = @"is_booking_banned")]
        public bool IsBookingBanned { get; set; }

        #endregion

        #region StrikeCount

        [JsonProperty(PropertyName = @"strike_count")]
        public int? StrikeCount { get; set; }

        #endregion

        #region StrikeOutTill

        [JsonProperty(PropertyName = @"strike_out_till")]
        public DateTime? StrikeOutTill { get; set; }

        #endregion

        #region GocardlessMandates

        [JsonProperty(PropertyName = @"gocardless_mandates")]
        public List<GocardlessMandateHash> GocardlessMandates { get; set; }

        #endregion

        #region IsBillingAsShipping

        /// <summary>
        /// Set true by SetBillingAddressAsShipping and false by RestorePreviousShippingAddress;
        /// assigning it directly copies no address.
        /// </summary>
        [JsonProperty(PropertyName = @"is_billing_as_shipping")]
        public bool IsBillingAsShipping { get; set; }

        #endregion

        #region ShippingAddress

        /// <summary>
        /// The C# name says shipping, but the JSON key is delivery_address.
        /// </summary>
        [JsonProperty(PropertyName = @"delivery_address")]
        public DeliveryAddress.Form ShippingAddress { get; set; }

        #endregion

        #region Errors

        [JsonProperty(PropertyName = @"errors")]
        public List<Error.Index> Errors { get; set; }

        #endregion

        #region Shipping address

        /// <summary>
        /// Copy of the shipping address taken before the billing values overwrote it. Only
        /// SetBillingAddressAsShipping sets it. As a private field with no JsonProperty it is left
        /// out of the JSON.
        /// </summary>
        private DeliveryAddress.Form _previousShippingAddress;

        /// <summary>
        /// Makes sure there is a shipping address to show and edit.
        /// </summary>
        public void PopulateShippingAddress()
        {
            // Creates an empty address only when none exists, so repeated calls keep an address
            // that is already there.
            ShippingAddress ??= new DeliveryAddress.Form();
        }

        /// <summary>
        /// Keeps the shipping address aside and fills it with the billing address.
        /// </summary>
        public void SetBillingAddressAsShipping()
        {
            PopulateShippingAddress();
            // A new object receives the copy, so the saved address is not the same instance as
            // ShippingAddress, which is overwritten next.
            _previousShippingAddress = new DeliveryAddress.Form();
            _previousShippingAddress.CopyFrom(ShippingAddress);
            // CopyFrom is called on the existing ShippingAddress instead of assigning a new
            // object, so the same instance is kept.
            ShippingAddress.CopyFrom(new DeliveryAddress.Form
            {
                Title = Title, Name = Name, Address1 = Address1, Address2 = Address2, Address3 = Address3,
                Town = Town, Postcode = Postcode, CountryId = CountryId, MobileNo = MobileNo
            });
            // Set only after the copy, so if CopyFrom throws the flag keeps its old value.
            IsBillingAsShipping = true;
        }

        /// <summary>
        /// Puts back the shipping address kept by SetBillingAddressAsShipping.
        /// </summary>
        public void RestorePreviousShippingAddress()
        {
            // Makes sure there is a target even if the address was cleared after it was saved.
            PopulateShippingAddress();
            // If SetBillingAddressAsShipping never ran, nothing was saved, so the current address
            // stays and only the flag is cleared.
            if (_previousShippingAddress != null)
                ShippingAddress.CopyFrom(_previousShippingAddress);
            IsBillingAsShipping = false;
        }

        #endregion

        #region GocardlessMandateHash

        /// <summary>
        /// A direct debit mandate the member has set up.
        /// </summary>
        public class GocardlessMandateHash
        {
            [JsonProperty(PropertyName = @"id")]
            public long Id { get; set; }

            [JsonProperty(PropertyName = @"title")]
            public string Title { get; set; }
        }

        #endregion

        #region HashedPermissions

        [JsonProperty(PropertyName = @"hashed_permissions")]
        public Client.HashedPermissions HashedPermissions { get; set; }

        #endregion
    }
}
