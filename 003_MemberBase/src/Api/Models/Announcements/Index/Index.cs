/*
 * Defines the request and response for listing announcements. Request nests optional filters,
 * including a kind enum and id arrays for categories and tags, plus a start/count window. Response
 * returns announcement summaries from the core serialize models, with a count. EnumMember
 * attributes from System.Runtime.Serialization give each kind its lowercase wire name.
 */
using Newtonsoft.Json;

using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Announcements.Index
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
            
    
            [JsonProperty("starred")]
            public bool? Starred
            { get; set; }
            
    
            [JsonProperty("featured")]
            public bool? Featured
            { get; set; }
            
    
            /// <summary>
            /// Kind is nullable, so leaving it null is distinct from choosing KindEnum.None, which
            /// is the first member and the enum's default value 0.
            /// </summary>
            [JsonProperty("kind")]
            public KindEnum? Kind
            { get; set; }
            public enum KindEnum 
            { 
                 [EnumMember(Value = "none")]
                 None,		
                 [EnumMember(Value = "video")]
                 Video,		
                 [EnumMember(Value = "pdf")]
                 Pdf,		
                 [EnumMember(Value = "text")]
                 Text,		
            }
            
    
            /// <summary>
            /// CategoryIds and TagIds are arrays that stay null until assigned, and an empty array
            /// is a different value from null.
            /// </summary>
            [JsonProperty("category_ids")]
            public long[] CategoryIds
            { get; set; }
            
    
            [JsonProperty("tag_ids")]
            public long[] TagIds
            { get; set; }
            
        }        
    
                
        [JsonProperty("limit")]
        public LimitHash Limit
        { get; set; }
        
        public class LimitHash
        {
            /// <summary>
            /// Start and Count default to 0 as non-nullable longs.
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
namespace Member.Base.Api.Models.Announcements.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("announcements")]
        public List<Brasalia.Core.Api.Models.Serialize.Announcement.Index> Announcements
        { get; set; }
        

        [JsonProperty("count")]
        public long Count
        { get; set; }
        
    }
}
