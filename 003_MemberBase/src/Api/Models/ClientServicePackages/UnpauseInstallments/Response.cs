/*
 * Reply to unpausing a client service package's installments, with the package under
 * "client_service_package".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ClientServicePackages.UnpauseInstallments
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("client_service_package")]
        public Member.Base.Api.Models.Serialize.ClientServicePackage.Index ClientServicePackage { get; set; }
    }
}
