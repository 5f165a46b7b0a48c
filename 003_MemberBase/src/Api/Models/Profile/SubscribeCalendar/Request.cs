/*
 * Request carrying a nullable "force" flag, so it can be true, false or unset.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Profile.SubscribeCalendar
{
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonProperty("force")]
        public bool? Force { get; set; }
    }
}
