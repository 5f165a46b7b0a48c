/*
 * Request for content provider categories, with an optional filter by type inside a
 * unified_filters object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ContentProviderCategories.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        public class UnifiedFiltersHash
        {
            /// <summary>
            /// Nullable so the type filter can be left unset.
            /// </summary>
            [JsonProperty("type")]
            public Brasalia.Core.Api.Models.Serialize.ContentProviderCategory.TypeEnum? Type { get; set; }
        }
    }
}
