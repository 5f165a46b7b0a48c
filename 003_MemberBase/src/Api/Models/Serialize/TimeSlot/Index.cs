using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.TimeSlot
{
    /// <summary>
    /// A free span in which an appointment can start.
    /// </summary>
    public class Index
    {
        [JsonProperty("since")]
        public DateTime Since { get; set; }

        [JsonProperty("till")]
        public DateTime Till { get; set; }

        [JsonProperty("trainer_activity")]
        public TrainerActivity.Index TrainerActivity { get; set; }
    }
}
