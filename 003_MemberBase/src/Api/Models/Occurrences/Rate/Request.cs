using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Occurrences.Rate
{
    /// <summary>
    /// The occurrence id builds the URL and is not sent in the body.
    /// </summary>
    public class Request : Brasalia.Core.Api.RequestMessage
    {
        [JsonIgnore]
        public long OccurrenceId { get; set; }
    }
}
