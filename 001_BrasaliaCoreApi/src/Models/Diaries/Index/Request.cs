/*
 * Requests the diary list, narrowed by the filters under "unified_filters".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Diaries.Index
{
    public class Request : RequestMessage
    {
        #region UnifiedFilters

        /// <summary>
        /// Each filter inside may be null; see UnifiedFiltersHash.
        /// </summary>
        [JsonProperty(PropertyName = @"unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        #endregion
    }
}
