/*
 * Request for trainer activities, filtered under unified_filters by trainer id, location id,
 * service category id and a starred flag. Each filter is nullable, so a caller fills only those it
 * uses.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.TrainerActivities.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        public class UnifiedFiltersHash
        {
            [JsonProperty("trainer_id")]
            public long? TrainerId { get; set; }

            [JsonProperty("location_id")]
            public long? LocationId { get; set; }

            [JsonProperty("service_category_id")]
            public long? ServiceCategoryId { get; set; }

            [JsonProperty("starred")]
            public bool? Starred { get; set; }
        }
    }
}
