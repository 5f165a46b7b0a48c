/*
 * Response holding the occurrence under "occurrence" as its room map model, unlike the form model
 * the other occurrence actions return.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Occurrences.RoomMap
{
    public class Response : Brasalia.Core.Api.ResponseMessage
    {
        [JsonProperty("occurrence")]
        public Member.Base.Api.Models.Serialize.Occurrence.RoomMap Occurrence { get; set; }
    }
}
