/*
 * Defines the request and response for listing announcement categories. Request nests optional
 * filters, a priority sort flag and a start/count page window under unified_filters,
 * unified_sorting and limit. Response carries the matching categories as core serialize models,
 * plus a count.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.AnnouncementCategories.Index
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
            
    
            [JsonProperty("disabled")]
            public bool? Disabled
            { get; set; }
            
    
            [JsonProperty("is_overall_category")]
            public bool? IsOverallCategory
            { get; set; }
            
    
            /// <summary>
            /// Unlike the other filters this flag is a plain bool, so it is false unless set and
            /// can never be null.
            /// </summary>
            [JsonProperty("skip_announcement_categories_without_tags")]
            public bool SkipAnnouncementCategoriesWithoutTags
            { get; set; }
            
    
            [JsonProperty("starred")]
            public bool? Starred
            { get; set; }
            
    
            /// <summary>
            /// ClubId is nullable, so null means no club was chosen, which is distinct from an id
            /// of 0.
            /// </summary>
            [JsonProperty("club_id")]
            public long? ClubId
            { get; set; }
            
        }        
    
                
        public class UnifiedSortingHash
        {
            [JsonProperty("priority")]
            public bool? Priority
            { get; set; }
            
        }        
    
                
        public class LimitHash
        {
            /// <summary>
            /// Start and Count are non-nullable longs that default to 0, so a Limit object that is
            /// created but not filled carries zeros.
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
namespace Member.Base.Api.Models.AnnouncementCategories.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("announcement_categories")]
        public List<Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index> AnnouncementCategories
        { get; set; }
        

        [JsonProperty("count")]
        public long Count
        { get; set; }
        
    }
}
