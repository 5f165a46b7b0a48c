/*
 * Links one service, one trainer and one location under a single id, and time slots nest it.
 * Service and Trainer use this program's list models, while Location comes from the Brasalia.Core
 * models.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.TrainerActivity
{
    /// <summary>
    /// A service a trainer gives at a location.
    /// </summary>
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("service")]
        public Service.Index Service { get; set; }

        [JsonProperty("trainer")]
        public Trainer.Index Trainer { get; set; }

        [JsonProperty("location")]
        public Brasalia.Core.Api.Models.Serialize.Location.Index Location { get; set; }
    }
}
