/*
 * Reply listing service categories, using the shared Brasalia.Core service category model rather
 * than one of this program's own models.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.ServiceCategories.Index
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("service_categories")]
        public List<Brasalia.Core.Api.Models.Serialize.ServiceCategory.Index> ServiceCategories { get; set; }
    }
}
