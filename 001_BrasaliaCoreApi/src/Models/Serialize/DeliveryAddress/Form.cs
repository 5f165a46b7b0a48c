/*
 * Holds one shipping address that is read and written as JSON and bound to views. Its setters
 * raise no change events, so assigning fields one by one leaves bound views stale. CopyFrom
 * replaces every field and then raises a single all-properties notification.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace Brasalia.Core.Api.Models.Serialize.DeliveryAddress
{
    /// <summary>
    /// A shipping address; CopyFrom tells bound views that every field changed.
    /// </summary>
    public class Form : INotifyPropertyChanged
    {
        #region Title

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

        /// <summary>
        /// CountryId is nullable, so an address can have no country yet; otherwise it holds the Id
        /// of a Country.
        /// </summary>
        [JsonProperty(PropertyName = @"country_id")]
        public long? CountryId { get; set; }

        #endregion

        #region MobileNo

        [JsonProperty(PropertyName = @"mobile_no")]
        public string MobileNo { get; set; }

        #endregion

        #region CopyFrom

        /// <summary>
        /// Raised only from CopyFrom; an empty property name means every property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes over every field of the other address.
        /// </summary>
        public void CopyFrom(Form other)
        {
            // A null other throws NullReferenceException here, before any field changes.
            Title = other.Title;
            Name = other.Name;
            Address1 = other.Address1;
            Address2 = other.Address2;
            Address3 = other.Address3;
            Town = other.Town;
            Postcode = other.Postcode;
            CountryId = other.CountryId;
            MobileNo = other.MobileNo;
            // Raised once after all nine assignments, so a listener never sees a half-copied
            // address; with no subscribers, the ?. skips the call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        #endregion
    }
}
