/*
 * Reply carrying one service as the show model, under the key service.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Services.Show
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("service")]
        public Member.Base.Api.Models.Serialize.Service.Show Service { get; set; }
    }
}
