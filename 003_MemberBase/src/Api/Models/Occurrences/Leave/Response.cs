/*
 * Response that returns the occurrence form under "occurrence", the same model the cancel, join
 * and wait responses use.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Occurrences.Leave
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("occurrence")]
        public Member.Base.Api.Models.Serialize.Occurrence.Form Occurrence { get; set; }
    }
}
