/*
 * Plain data model that maps an activity category's id, name and short name from JSON; it holds
 * values only and has no logic.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.ActivityCategory
{
    /// <summary>
    /// An activity category of services.
    /// </summary>
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("short_name")]
        public string ShortName { get; set; }
    }
}
