/*
 * Pairs a checkout request, which sends an order id and a receipt string under order_id and
 * receipt, with a response that returns the purchased order model.
 */
using Newtonsoft.Json;


namespace Member.Base.Api.Models.Apple.Checkout
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("order_id")]
        public long OrderId
        { get; set; }
        
        [JsonProperty("receipt")]
        public string Receipt
        { get; set; }
        
    }
}
namespace Member.Base.Api.Models.Apple.Checkout
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("order")]
        public Member.Base.Api.Models.Serialize.Order.Purchased Order
        { get; set; }
        
    }
}
