/*
 * Defines the request and response for listing clients. Request nests a broad filter set, id and
 * name sort flags and a start/count window. Response returns client index models from the core
 * serialize namespace, with a count. Several filters that look like lists or statuses are typed as
 * plain strings, so their format is left to the caller.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Clients.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters
        { get; set; }
        
        [JsonProperty("unified_sorting")]
        public UnifiedSortingHash UnifiedSorting
        { get; set; }
        
        [JsonProperty("limit")]
        public LimitHash Limit
        { get; set; }
        
        public class UnifiedFiltersHash
        {
            [JsonProperty("fulltext")]
            public string Fulltext
            { get; set; }
            
    
            [JsonProperty("alt_id")]
            public string AltId
            { get; set; }
            
    
            /// <summary>
            /// ExcludeIds, GroupIds and LocationIds are strings, not arrays like the id filters in
            /// other index requests, so the caller supplies them already formatted.
            /// </summary>
            [JsonProperty("exclude_ids")]
            public string ExcludeIds
            { get; set; }
            
    
            [JsonProperty("include")]
            public string Include
            { get; set; }
            
    
            [JsonProperty("active")]
            public bool? Active
            { get; set; }
            
    
            [JsonProperty("private")]
            public bool? Private
            { get; set; }
            
    
            [JsonProperty("group_ids")]
            public string GroupIds
            { get; set; }
            
    
            [JsonProperty("location_ids")]
            public string LocationIds
            { get; set; }
            
    
            [JsonProperty("status")]
            public string Status
            { get; set; }
            
    
            /// <summary>
            /// GuardianAngel is a nullable long rather than a bool, so it takes a number, and null
            /// leaves it unset.
            /// </summary>
            [JsonProperty("guardian_angel")]
            public long? GuardianAngel
            { get; set; }
            
    
            /// <summary>
            /// The with_ filters are nullable bools: null leaves a filter unset, which is distinct
            /// from an explicit false.
            /// </summary>
            [JsonProperty("with_alerts")]
            public bool? WithAlerts
            { get; set; }
            
    
            [JsonProperty("with_disabilities")]
            public bool? WithDisabilities
            { get; set; }
            
    
            [JsonProperty("with_sessions_owed")]
            public bool? WithSessionsOwed
            { get; set; }
            
        }        
    
                
        public class UnifiedSortingHash
        {
            /// <summary>
            /// Each sortable field has its own nullable bool flag, here one for id and one for
            /// name.
            /// </summary>
            [JsonProperty("id")]
            public bool? Id
            { get; set; }
            
    
            [JsonProperty("name")]
            public bool? Name
            { get; set; }
            
        }        
    
                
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
namespace Member.Base.Api.Models.Clients.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("clients")]
        public List<Brasalia.Core.Api.Models.Serialize.Client.Index> Clients
        { get; set; }
        

        [JsonProperty("count")]
        public long Count
        { get; set; }
        
    }
}
