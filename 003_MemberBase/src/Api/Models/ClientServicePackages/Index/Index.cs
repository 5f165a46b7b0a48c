/*
 * Defines the request and response for listing client service packages. The request filters by an
 * optional status and refunded flag and pages by start and count. The response returns package
 * index models with a count.
 */
using Newtonsoft.Json;

using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ClientServicePackages.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters
        { get; set; }
        
        [JsonProperty("limit")]
        public LimitHash Limit
        { get; set; }
        
        public class UnifiedFiltersHash
        {
            /// <summary>
            /// Status is nullable, so null leaves the filter unset. StatusEnum.None is a real
            /// value: the first member, enum default 0, with the wire name none.
            /// </summary>
            [JsonProperty("status")]
            public StatusEnum? Status
            { get; set; }
            public enum StatusEnum 
            { 
                 /// <summary>
                 /// EnumMember gives each status its lowercase wire name when the enum is written
                 /// as a string.
                 /// </summary>
                 [EnumMember(Value = "none")]
                 None,		
                 [EnumMember(Value = "active")]
                 Active,		
                 [EnumMember(Value = "expired")]
                 Expired,		
                 [EnumMember(Value = "archived")]
                 Archived,		
            }
            
    
            [JsonProperty("refunded")]
            public bool? Refunded
            { get; set; }
            
        }        
    
                
        public class LimitHash
        {
            [JsonProperty("start")]
            public long Start
            { get; set; }
            
    
            [JsonProperty("count")]
            public long Count
            { get; set; }
            
        }
    }
}
namespace Member.Base.Api.Models.ClientServicePackages.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("client_service_packages")]
        public List<Member.Base.Api.Models.Serialize.ClientServicePackage.Index> ClientServicePackages
        { get; set; }
        

        [JsonProperty("count")]
        public long Count
        { get; set; }
        
    }
}
