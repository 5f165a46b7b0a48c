/*
 * Defines the request and response for listing bundles. Request nests optional fulltext, id and
 * tag id arrays and a trainer id under unified_filters, plus a start/count window under limit.
 * Response returns bundle index models with a count.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Bundles.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters
        { get; set; }
        
        public class UnifiedFiltersHash
        {
            [JsonProperty("fulltext")]
            public string Fulltext
            { get; set; }
            
    
            /// <summary>
            /// Id is an array rather than a single id, so several bundles can be named at once;
            /// null leaves the filter unset.
            /// </summary>
            [JsonProperty("id")]
            public long[] Id
            { get; set; }
            
    
            [JsonProperty("tag_ids")]
            public long[] TagIds
            { get; set; }
            
    
            [JsonProperty("trainer_id")]
            public long? TrainerId
            { get; set; }
            
        }        
    
                
        [JsonProperty("limit")]
        public LimitHash Limit
        { get; set; }
        
        public class LimitHash
        {
            /// <summary>
            /// Start and Count are non-nullable and default to 0.
            /// </summary>
            [JsonProperty("start")]
            public long Start
            { get; set; }
            
    
            [JsonProperty("count")]
            public long Count
            { get; set; }
            
        }
    }
}
namespace Member.Base.Api.Models.Bundles.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("bundles")]
        public List<Member.Base.Api.Models.Serialize.Bundle.Index> Bundles
        { get; set; }
        

        [JsonProperty("count")]
        public long Count
        { get; set; }
        
    }
}
