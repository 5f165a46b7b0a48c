/*
 * Defines the message pair for listing activity categories. Request carries filters, sorting and
 * paging as nested objects under unified_filters, unified_sorting and limit, and Response returns
 * one page of categories plus a count. JsonProperty attributes fix the snake_case wire names.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ActivityCategories.Index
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
            
    
            /// <summary>
            /// Nullable filters stay null until set, so an unset filter differs from an explicit
            /// false or zero.
            /// </summary>
            [JsonProperty("single")]
            public bool? Single
            { get; set; }
            
    
            [JsonProperty("service_category_id")]
            public long? ServiceCategoryId
            { get; set; }
            
        }        
    
                
        public class UnifiedSortingHash
        {
            /// <summary>
            /// Sorting is toggled by one nullable bool per sortable field, and Name is the only
            /// such field here.
            /// </summary>
            [JsonProperty("name")]
            public bool? Name
            { get; set; }
            
        }        
    
                
        public class LimitHash
        {
            /// <summary>
            /// Start and Count are plain longs, so an unset LimitHash field holds 0 rather than
            /// null.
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
namespace Member.Base.Api.Models.ActivityCategories.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("activity_categories")]
        public List<Member.Base.Api.Models.Serialize.ActivityCategory.Index> ActivityCategories
        { get; set; }
        

        [JsonProperty("count")]
        public long Count
        { get; set; }
        
    }
}
