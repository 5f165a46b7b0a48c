/*
 * Shop product model whose JSON-mapped fields come from the server, while quantity and edit mode
 * are marked JsonIgnore, so Newtonsoft neither writes nor reads them. Setting either one raises
 * PropertyChanged with its name on every set, even when the value is unchanged. TotalPrice
 * multiplies the price amount by the quantity, treating a missing price as 0, and formats the
 * result through the money helper in the price's currency; for example, an amount of 5 and a
 * quantity of 3 give 15.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.ContentProviderProduct
{
    /// <summary>
    /// A shop product; Quantity and IsEditMode are the cart's own state and tell listeners when they change.
    /// </summary>
    public class Index : System.ComponentModel.INotifyPropertyChanged
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("logo_url")]
        public string LogoUrl { get; set; }

        [JsonProperty("logo_urls")]
        public List<string> LogoUrls { get; set; }

        [JsonProperty("price")]
        public Brasalia.Core.Api.Fields.Money Price { get; set; }

        [JsonProperty("shipping_fee")]
        public Brasalia.Core.Api.Fields.Money ShippingFee { get; set; }

        [JsonProperty("starred")]
        public bool Starred { get; set; }

        /// <summary>
        /// Backing fields for the two notifying properties; assign through the properties, or
        /// listeners miss the change.
        /// </summary>
        private int _quantity;
        private bool _isEditMode;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        [JsonIgnore]
        public int Quantity
        {
            get => _quantity;
            // The ?. skips the call when nothing subscribes, so setting a value works without
            // listeners.
            set { _quantity = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Quantity))); }
        }
        
        [JsonIgnore]
        public bool IsEditMode
        {
            get => _isEditMode;
            set { _isEditMode = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsEditMode))); }
        }
        
        /// <summary>
        /// Price times quantity, as display text.
        /// </summary>
        [JsonIgnore]
        public string TotalPrice => App.Platform.Utils.MoneyHelper.GetPrettyPrice(new Brasalia.Core.Api.Fields.Money { Amount = (Price?.Amount ?? 0) * Quantity, CurrencyCode = Price?.CurrencyCode });
    }
}
