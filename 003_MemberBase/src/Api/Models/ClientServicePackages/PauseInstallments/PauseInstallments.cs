/*
 * Sends a pause for a client service package's installments, a start date and a duration under the
 * pause key, and receives a package back as an index model.
 */
using Newtonsoft.Json;

using System;

namespace Member.Base.Api.Models.ClientServicePackages.PauseInstallments
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("pause")]
        public PauseHash Pause
        { get; set; }
        
        public class PauseHash
        {
            [JsonProperty("since")]
            public DateTime Since
            { get; set; }
            
    
            /// <summary>
            /// Duration is a plain long, so it defaults to 0 when unset.
            /// </summary>
            [JsonProperty("duration")]
            public long Duration
            { get; set; }
            
        }
    }
}
namespace Member.Base.Api.Models.ClientServicePackages.PauseInstallments
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("client_service_package")]
        public Member.Base.Api.Models.Serialize.ClientServicePackage.Index ClientServicePackage
        { get; set; }
    }
}
