/*
 * Response that maps the "regions" array to region index models; if the key is absent, the list
 * stays null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Regions.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("regions")]
        public List<Brasalia.Core.Api.Models.Serialize.Region.Index> Regions { get; set; }
    }
}
