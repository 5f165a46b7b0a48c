/*
 * Wraps one client service package, read from the client_service_package key as the Show serialize
 * model.
 */
using Newtonsoft.Json;


namespace Member.Base.Api.Models.ClientServicePackages.Show
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("client_service_package")]
        public Member.Base.Api.Models.Serialize.ClientServicePackage.Show ClientServicePackage
        { get; set; }
    }
}
