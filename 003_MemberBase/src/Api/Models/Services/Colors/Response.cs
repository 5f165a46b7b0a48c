/*
 * Reply carrying service colours, using the same model that is stored in SQLite keyed by id.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Services.Colors
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("colors")]
        public List<Member.Base.Api.Models.Serialize.Service.Color> Colors { get; set; }
    }
}
