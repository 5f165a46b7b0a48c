using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Locations.Index
{
    public class Request : RequestMessage
    {
        #region UnifiedFilters

        [JsonProperty(PropertyName = @"unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        #endregion

        #region UnifiedSorting

        [JsonProperty(PropertyName = @"unified_sorting")]
        public UnifiedSortingHash UnifiedSorting { get; set; }

        #endregion

        public class UnifiedFiltersHash
        {
            #region Hidden

            [JsonProperty(PropertyName = @"hidden")]
            public bool? Hidden { get; set; }

            #endregion

            #region TagIds

            [JsonProperty(PropertyName = @"tag_ids")]
            public long[] TagIds { get; set; }

            #endregion
        }

        public class UnifiedSortingHash
        {
            #region Name

            [JsonProperty(PropertyName = @"name")]
            public bool? Name { get; set; }

            #endregion
        }
    }
}
