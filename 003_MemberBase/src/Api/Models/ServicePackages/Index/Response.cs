/*
 * Reply listing service packages as list models, whose GetCorrectPrice gives the price to pay for
 * each package.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ServicePackages.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("service_packages")]
        public List<Member.Base.Api.Models.Serialize.ServicePackage.Index> ServicePackages { get; set; }
    }
}
