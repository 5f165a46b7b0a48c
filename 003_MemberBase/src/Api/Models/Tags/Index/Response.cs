/*
 * Response listing tags under the key tags, each as a tag Index model from the core API.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Tags.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("tags")]
        public List<Brasalia.Core.Api.Models.Serialize.Tag.Index> Tags { get; set; }
    }
}
