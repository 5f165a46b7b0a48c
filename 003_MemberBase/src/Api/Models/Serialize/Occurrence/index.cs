/*
 * Maps one scheduled occurrence from JSON and implements IOccurrence. Raw fields carry booking
 * state, counts and service details. Duration, Place and IsPast are computed on each read and
 * marked Ignore, so SQLite does not store them. Two booleans use default-value population, so a
 * missing key still yields a defined value.
 */
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Occurrence
{
    public class Index : IOccurrence
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("occurs_at")]
        public System.DateTime OccursAt { get; set; }

        [JsonProperty("duration_in_hours")]
        public long DurationInHours { get; set; }

        [JsonProperty("duration_in_minutes")]
        public long DurationInMinutes { get; set; }

        [JsonProperty("trainer_name")]
        public string TrainerName { get; set; }

        [JsonProperty("location_name")]
        public string LocationName { get; set; }

        [JsonProperty("sub_location_name")]
        public string SubLocationName { get; set; }

        [JsonProperty("service_logo_url")]
        public string ServiceLogoUrl { get; set; }

        [JsonProperty("service_title")]
        public string ServiceTitle { get; set; }

        [JsonProperty("service_description")]
        public string ServiceDescription { get; set; }

        [JsonProperty("service_group_size")]
        public long ServiceGroupSize { get; set; }

        [JsonProperty("attended_clients_count")]
        public long AttendedClientsCount { get; set; }

        [JsonProperty("service_id")]
        public long ServiceId { get; set; }

        [JsonProperty("service_category_id")]
        public long ServiceCategoryId { get; set; }

        [JsonProperty("position_on_waiting_list")]
        public long PositionOnWaitingList { get; set; }

        [JsonProperty("is_joined")]
        public bool IsJoined { get; set; }

        [JsonProperty("is_waiting")]
        public bool IsWaiting { get; set; }

        [JsonProperty("is_readonly")]
        public bool IsReadonly { get; set; }

        [JsonProperty("is_requested")]
        public bool IsRequested { get; set; }

        [JsonProperty("lock_version")]
        public long LockVersion { get; set; }

        [JsonProperty("restrict_to_book_in_advance_time_in_hours")]
        public long? RestrictToBookInAdvanceTimeInHours { get; set; }

        [JsonProperty("actions")]
        public List<Action> Actions { get; set; }

        /// <summary>
        /// With Populate, a missing show_free_spaces key takes the value from the DefaultValue
        /// attribute instead of being skipped.
        /// </summary>
        [JsonProperty("show_free_spaces", DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue("false")]
        public bool ShowFreeSpaces { get; set; }

        /// <summary>
        /// Nullable int, so an absent value stays null rather than becoming zero seconds.
        /// </summary>
        [JsonProperty("seconds_until_booking_open")]
        public int? SecondsUntilBookingOpen { get; set; }

        [JsonProperty("activity_category_id")]
        public long ActivityCategoryId { get; set; }

        [JsonProperty("trainer_id")]
        public long? TrainerId { get; set; }

        /// <summary>
        /// Uses the same default handling as ShowFreeSpaces, so an absent can_rate key is filled
        /// from DefaultValue.
        /// </summary>
        [JsonProperty("can_rate", DefaultValueHandling = DefaultValueHandling.Populate), System.ComponentModel.DefaultValue("false")]
        public bool CanRate { get; set; }

        [Ignore]
        public System.TimeSpan Duration
        {
            get
            {
                // Both parts are cast to int for the TimeSpan constructor, and minutes above 59
                // roll over: 1 hour and 90 minutes gives 2:30:00.
                return new System.TimeSpan((int) DurationInHours, (int) DurationInMinutes, 0);
            }
        }

        [Ignore]
        public string Place
        {
            get
            {
                // The sub-location is appended only when it differs from the location: "Hall A"
                // with "Studio 2" gives "Hall A (Studio 2)", while two equal names give just "Hall
                // A".
                if(LocationName != SubLocationName)
                {
                    return $"{LocationName} ({SubLocationName})";
                }

                return LocationName;
            }
        }

        [Ignore]
        public bool IsPast
        {
            get
            {
                // The comparison is against UtcNow, so OccursAt must hold UTC for the result to be
                // right; an occurrence at exactly the current instant does not yet count as past.
                return OccursAt < System.DateTime.UtcNow;
            }
        }
    }

}
