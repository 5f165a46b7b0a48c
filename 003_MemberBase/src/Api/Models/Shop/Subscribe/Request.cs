/*
 * Request to subscribe to one service package by its id, with an optional promocode string.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Shop.Subscribe
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("service_package_id")]
        public long ServicePackageId { get; set; }

        [JsonProperty("promocode")]
        public string Promocode { get; set; }
    }
}
