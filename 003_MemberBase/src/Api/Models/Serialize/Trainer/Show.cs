/*
 * Describes a trainer profile. This is a separate class from the list model rather than a
 * subclass, so shared fields such as Id, Name and Image are declared again here. It adds a first
 * name, bio, qualifications and a cover photo attachment.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Trainer
{
    /// <summary>
    /// A trainer's profile.
    /// </summary>
    public class Show
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("bio")]
        public string Bio { get; set; }

        [JsonProperty("qualifications")]
        public string Qualifications { get; set; }

        [JsonProperty("image")]
        public Brasalia.Core.Api.Fields.Attachment Image { get; set; }

        [JsonProperty("cover_photo")]
        public Brasalia.Core.Api.Fields.Attachment CoverPhoto { get; set; }
    }
}
