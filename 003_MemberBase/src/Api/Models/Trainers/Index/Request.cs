/*
 * Request for the trainer list, with filters under unified_filters: free text, location ids,
 * trainer activity location ids, a disabled flag, service category ids and tag ids. The two
 * location filters each hold a single nullable long, while service_category_id and tag_ids hold
 * arrays.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Trainers.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        public class UnifiedFiltersHash
        {
            [JsonProperty("fulltext")]
            public string Fulltext { get; set; }

            [JsonProperty("location_ids")]
            public long? LocationIds { get; set; }

            [JsonProperty("trainer_activity_location_ids")]
            public long? TrainerActivityLocationIds { get; set; }

            [JsonProperty("disabled")]
            public bool? Disabled { get; set; }

            [JsonProperty("service_category_id")]
            public long[] ServiceCategoryId { get; set; }

            [JsonProperty("tag_ids")]
            public long[] TagIds { get; set; }
        }
    }
}
