/*
 * Carries one discount as read from or written to JSON by Newtonsoft.Json. Every field is
 * nullable, so a missing key leaves null rather than zero or false.
 */
using Newtonsoft.Json;

namespace Member.Base.Api.Models.Serialize.Discount
{
    public class Show
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("free_text")]
        public bool? FreeText { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("amount_off")]
        public long? AmountOff { get; set; }

        [JsonProperty("percentage_off")]
        public long? PercentageOff { get; set; }
    }
}
