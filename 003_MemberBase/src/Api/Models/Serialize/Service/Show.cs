/*
 * Describes a single service as the services show reply carries it. Declaration holds the longer
 * description, and there are image and video links. Starred is the flag that Star.Form's service
 * type sets or clears.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Service
{
    /// <summary>
    /// A service's full details.
    /// </summary>
    public class Show
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("service_title")]
        public string ServiceTitle { get; set; }

        [JsonProperty("declaration")]
        public string Declaration { get; set; }

        /// <summary>
        /// As in the list model, duration is split into separate hours and minutes fields.
        /// </summary>
        [JsonProperty("duration_in_hours")]
        public long DurationInHours { get; set; }

        [JsonProperty("duration_in_minutes")]
        public long DurationInMinutes { get; set; }

        [JsonProperty("group_size")]
        public long GroupSize { get; set; }

        [JsonProperty("service_image_url")]
        public string ServiceImageUrl { get; set; }

        [JsonProperty("video_url")]
        public string VideoUrl { get; set; }

        [JsonProperty("starred")]
        public bool Starred { get; set; }
    }
}
