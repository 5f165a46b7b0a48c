/*
 * Response that holds one list of occurrences plus a separate "count", which is 0 when its key is
 * absent.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Occurrences.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("occurrences")]
        public List<Member.Base.Api.Models.Serialize.Occurrence.Index> Occurrences { get; set; }

        [JsonProperty("count")]
        public long Count { get; set; }
    }
}
