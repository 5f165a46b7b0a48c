/*
 * Builds the location list request: optional filters on the hidden flag and tag ids, and an
 * optional name sort, each nested under its own key.
 */
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Locations.Index
{
    /// <summary>
    /// Lists the club's locations, filtered and sorted.
    /// </summary>
    public class Request : RequestMessage
    {
        #region UnifiedFilters

        [JsonProperty(PropertyName = @"unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        public class UnifiedFiltersHash
        {
            /// <summary>
            /// NullValueHandling.Ignore leaves the key out when it is null, so an unset filter is
            /// not sent at all.
            /// </summary>
            [JsonProperty(PropertyName = @"hidden", NullValueHandling = NullValueHandling.Ignore)]
            public bool? Hidden { get; set; }

            [JsonProperty(PropertyName = @"tag_ids", NullValueHandling = NullValueHandling.Ignore)]
            public long[] TagIds { get; set; }
        }

        #endregion

        #region UnifiedSorting

        [JsonProperty(PropertyName = @"unified_sorting")]
        public UnifiedSortingHash UnifiedSorting { get; set; }

        /// <summary>
        /// The outer UnifiedFilters and UnifiedSorting have no Ignore, so a null hash is itself
        /// written as null unless the settings drop nulls.
        /// </summary>
        public class UnifiedSortingHash
        {
            [JsonProperty(PropertyName = @"name", NullValueHandling = NullValueHandling.Ignore)]
            public bool? Name { get; set; }
        }

        #endregion
    }
}
