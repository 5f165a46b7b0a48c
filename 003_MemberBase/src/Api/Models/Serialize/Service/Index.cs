/*
 * Describes a service entry as the services index reply lists it. The length comes as two separate
 * whole-number fields, hours and minutes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Service
{
    /// <summary>
    /// A bookable service (class type or appointment) in a list.
    /// </summary>
    public class Index
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("service_title")]
        public string ServiceTitle { get; set; }

        [JsonProperty("short_name")]
        public string ShortName { get; set; }

        /// <summary>
        /// DurationInHours and DurationInMinutes are plain longs, so a missing field reads as 0.
        /// </summary>
        [JsonProperty("duration_in_hours")]
        public long DurationInHours { get; set; }

        [JsonProperty("duration_in_minutes")]
        public long DurationInMinutes { get; set; }

        [JsonProperty("group_size")]
        public long GroupSize { get; set; }
    }
}
