/*
 * Describes a short trainer record, nested inside trainer activities. It carries an id, name,
 * initials and an Image attachment, and has fewer fields than the trainer profile model.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Trainer
{
    /// <summary>
    /// A trainer in a list.
    /// </summary>
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("initials")]
        public string Initials { get; set; }

        [JsonProperty("image")]
        public Brasalia.Core.Api.Fields.Attachment Image { get; set; }
    }
}
