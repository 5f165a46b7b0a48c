/*
 * Service categories query with a single filter, show_in_member_app. The filter is nullable, so it
 * can be left unset.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ServiceCategories.Index
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("unified_filters")]
        public UnifiedFiltersHash UnifiedFilters { get; set; }

        public class UnifiedFiltersHash
        {
            [JsonProperty("show_in_member_app")]
            public bool? ShowInMemberApp { get; set; }
        }
    }
}
