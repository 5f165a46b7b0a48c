/*
 * Newtonsoft.Json models for a payment intent. The top-level intent holds a redirect URL, a flow,
 * an order id and a list of payment layouts. Each layout has its own redirect URL, flow, validity
 * flag, terms text and payment provider.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Member.Base.Api.Models
{
    public class PaymentIntent
    {
        [JsonProperty("redirect_url")]
        public string RedirectUrl { get; set; }
        [JsonProperty("flow")]
        public PaymentFlow Flow { get; set; }
        [JsonProperty("order_id")]
        public long OrderId { get; set; }
        [JsonProperty("payment_layouts")]
        public List<PaymentLayout> PaymentLayouts { get; set; }
    }

    public class PaymentLayout
    {
        [JsonProperty("redirect_url")]
        public string RedirectUrl { get; set; }
        [JsonProperty("flow")]
        public PaymentFlow Flow { get; set; }
        /// <summary>
        /// Valid is a plain bool, so a layout whose JSON has no "valid" key deserializes as false.
        /// </summary>
        [JsonProperty("valid")]
        public bool Valid { get; set; }
        [JsonProperty("tos")]
        public string Tos { get; set; }
        [JsonProperty("payment_provider")]
        public PaymentProvider PaymentProvider { get; set; }
    }
}
