/*
 * Describes a workout category with an id, name, logo link and Starred flag. Star.Form's
 * workout_category type is the one that targets it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.WorkoutCategory
{
    /// <summary>
    /// A workout category.
    /// </summary>
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("logo_url")]
        public string LogoUrl { get; set; }

        [JsonProperty("starred")]
        public bool Starred { get; set; }
    }
}
