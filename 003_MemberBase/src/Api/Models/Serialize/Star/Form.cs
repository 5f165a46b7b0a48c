/*
 * A favourite toggle sent to the server. StarrableType and StarrableId together pick the item, and
 * Starred gives the state to set: true to star the item, false to unstar it.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Star
{
    /// <summary>
    /// Marks or unmarks one item as a favourite.
    /// </summary>
    public class Form
    {
        [JsonProperty("starrable_type")]
        public StarrableTypeEnum StarrableType { get; set; }

        [JsonProperty("starrable_id")]
        public long StarrableId { get; set; }

        [JsonProperty("starred")]
        public bool Starred { get; set; }

        /// <summary>
        /// The wire values are snake_case type names. The Starred flags on the workout, workout
        /// category and service models correspond to some of these types.
        /// </summary>
        public enum StarrableTypeEnum
        {
            [EnumMember(Value = "workout")]
            Workout,
            [EnumMember(Value = "workout_category")]
            WorkoutCategory,
            [EnumMember(Value = "announcement")]
            Announcement,
            [EnumMember(Value = "announcement_category")]
            AnnouncementCategory,
            [EnumMember(Value = "service")]
            Service,
            [EnumMember(Value = "content_provider_category")]
            ContentProviderCategory,
            [EnumMember(Value = "content_provider_product")]
            ContentProviderProduct,
        }
    }
}
