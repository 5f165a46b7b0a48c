/*
 * Request for a tag list, with its filters nested under unified_filters and its sorting under
 * unified_sorting. The filters narrow by entity type, by tag category names and by one
 * announcement category id.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Tags.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        [JsonProperty("unified_sorting")]
        public UnifiedSortingHash UnifiedSorting { get; set; }

        /// <summary>
        /// Every filter is nullable, so a caller fills only the ones it uses.
        /// </summary>
        public class UnifiedFiltersHash
        {
            [JsonProperty("entity_type")]
            public Brasalia.Core.Api.Models.Serialize.Tag.TagEntityType? EntityType { get; set; }

            [JsonProperty("tag_categories")]
            public string[] TagCategories { get; set; }

            [JsonProperty("announcement_category_id")]
            public long? AnnouncementCategoryId { get; set; }
        }

        public class UnifiedSortingHash
        {
            /// <summary>
            /// A nullable flag for sorting by name.
            /// </summary>
            [JsonProperty("name")]
            public bool? Name { get; set; }
        }
    }
}
