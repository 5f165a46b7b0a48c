/*
 * Form models one scheduled occurrence as the API sends it, with each stored property bound to a
 * snake_case JSON key through Newtonsoft.Json attributes, and it implements IOccurrence.
 * Deserialization fills the plain properties; the rest are computed on every read. The error flags
 * and warning flags each scan the Errors or Warnings list for one enum value, so callers can test
 * a booking outcome by name instead of walking the lists. Duration, Place and IsPast derive
 * display and timing values from the raw fields. The flags read both lists directly, so both must
 * be set before any flag is read: Enumerable.Any throws ArgumentNullException on a null list.
 */
using Brasalia.Core.Api.Models.Serialize.Error;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Member.Base.Api.Models.Serialize.Occurrence
{
    /// <summary>
    /// Holds no logic beyond expression-bodied getters, so every derived value reflects the current
    /// property values at the moment it is read.
    /// </summary>
    public class Form : IOccurrence
    {
        [JsonProperty("id")]
        public Int64 Id { get; set; }

        /// <summary>
        /// IsPast compares this value directly with DateTime.UtcNow, with no Kind conversion, so it
        /// is treated as a UTC instant.
        /// </summary>
        [JsonProperty("occurs_at")]
        public DateTime OccursAt { get; set; }

        /// <summary>
        /// Combined with DurationInMinutes only in the Duration getter; neither value is checked or
        /// normalized when it is set.
        /// </summary>
        [JsonProperty("duration_in_hours")]
        public Int64 DurationInHours { get; set; }

        [JsonProperty("duration_in_minutes")]
        public Int64 DurationInMinutes { get; set; }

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

        [JsonProperty("service_id")]
        public Int64 ServiceId { get; set; }

        [JsonProperty("service_category_id")]
        public Int64 ServiceCategoryId { get; set; }

        [JsonProperty("service_description")]
        public string ServiceDescription { get; set; }

        [JsonProperty("service_group_size")]
        public Int64 ServiceGroupSize { get; set; }

        [JsonProperty("attended_clients_count")]
        public Int64 AttendedClientsCount { get; set; }

        /// <summary>
        /// Nullable, so a missing or null JSON value stays null rather than becoming 0, which keeps
        /// "no advance restriction" distinct from a zero-hour restriction.
        /// </summary>
        [JsonProperty("restrict_to_book_in_advance_time_in_hours")]
        public Int64? RestrictToBookInAdvanceTimeInHours { get; set; }

        [JsonProperty("position_on_waiting_list")]
        public Int64 PositionOnWaitingList { get; set; }

        [JsonProperty("is_joined")]
        public bool IsJoined { get; set; }

        [JsonProperty("is_waiting")]
        public bool IsWaiting { get; set; }

        [JsonProperty("is_readonly")]
        public bool IsReadonly { get; set; }

        [JsonProperty("is_requested")]
        public bool IsRequested { get; set; }

        [JsonProperty("lock_version")]
        public Int64 LockVersion { get; set; }

        [JsonProperty("with_room_map")]
        public bool WithRoomMap { get; set; }

        /// <summary>
        /// The spot id and number are nullable, so an occurrence without an assigned spot carries
        /// null for both instead of 0.
        /// </summary>
        [JsonProperty("room_map_spot_id")]
        public Int64? RoomMapSpotId { get; set; }

        [JsonProperty("room_map_spot_number")]
        public Int64? RoomMapSpotNumber { get; set; }

        [JsonProperty("livestream_url")]
        public string LivestreamUrl { get; set; }

        [JsonProperty("livestream_origin")]
        public string LivestreamOrigin { get; set; }

        [JsonProperty("livestream_youtube_id")]
        public string LivestreamYoutubeId { get; set; }

        [JsonProperty("trainer_id")]
        public Int64? TrainerId { get; set; }

        [JsonProperty("actions")]
        public List<Action> Actions { get; set; }

        /// <summary>
        /// Source list for every error flag below; an empty list makes all of them false, and
        /// duplicate entries of one type change nothing.
        /// </summary>
        [JsonProperty("errors")]
        public List<Brasalia.Core.Api.Models.Serialize.Error.Index> Errors { get; set; }

        /// <summary>
        /// Uses the same entry type and enum as Errors, so one condition can appear in either list,
        /// and each flag set reports only on its own list.
        /// </summary>
        [JsonProperty("warnings")]
        public List<Brasalia.Core.Api.Models.Serialize.Error.Index> Warnings { get; set; }

        /// <summary>
        /// Declared as int? while the other counts are Int64, and null when the JSON omits the
        /// value or sends null.
        /// </summary>
        [JsonProperty("seconds_until_booking_open")]
        public int? SecondsUntilBookingOpen { get; set; }

        [JsonProperty("tags")]
        public List<Brasalia.Core.Api.Models.Serialize.Tag.Index> Tags { get; set; }

        /// <summary>
        /// Json.NET leaves the initializer in place when the key is absent, so this defaults to
        /// true unless the response explicitly sends false.
        /// </summary>
        [JsonProperty("show_free_spaces")]
        public bool ShowFreeSpaces { get; set; } = true;

        /// <summary>
        /// Each error flag is true when at least one entry in Errors has the named type, found by a
        /// linear scan on each read. For example, a list holding one
        /// OccurrenceBookingTimeFrameViolated entry makes only this flag true.
        /// </summary>
        public bool TimeFrameViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingTimeFrameViolated);

        public bool DailyBookingLimitViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingDailyBookingLimitReached);

        public bool DailyBookingServiceLimitViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingDailyBookingServiceLimitReached);

        public bool AlreadyCancelled =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceCancellingAlreadyCancelled);

        /// <summary>
        /// Checks for the generic UnknownError type, so it is true only when the server sent that
        /// exact value, not for any error type that lacks its own flag here.
        /// </summary>
        public bool UnknownError =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.UnknownError);

        public bool DuplicatedBookingViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingDuplicatedBookingViolated);

        public bool AlreadyRefunded =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceCancellingAlreadyRefunded);

        public bool FutureBookingLimitViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingFutureBookingLimitReached);

        public bool FutureBookingServiceLimitViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingFutureBookingServiceLimitReached);

        /// <summary>
        /// Unlike most neighbouring flags, the enum value here is named ...ExcessViolation rather
        /// than ...Reached or ...Violated, so match flags by the enum value they test, not by name
        /// pattern.
        /// </summary>
        public bool LocationTrainersLimitExcessViolation =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingLocationTrainersLimitExcessViolation);

        public bool LocationClientsLimitExcessViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingLocationClientsLimitReached);

        public bool ClientAgeViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingClientAgeViolated);

        public bool StrikePeriodViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingStrikePeriodViolated);

        public bool SpotUnavailable =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingSpotUnavailable);

        public bool WaitListLimit =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingWaitlistLimitReached);

        public bool ClassHasAlreadyStartedViolation =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingAfterOccurrenceStartedTimePassed);

        public bool WaitListNotEnabled =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingWaitlistIsNotEnabled);

        public bool AttendeesCountViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceAttendeesCountViolated);

        public bool WorkingHoursViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingWorkingHoursViolated);

        public bool CreditsViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingCreditsViolated);

        public bool AlreadyBookedViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingClientAlreadyBooked);

        public bool CreditsCannotUsed =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingServiceIsNotAllowForCreditSource);

        public bool ScheduleViolated =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingScheduleViolatedFromOtherBooking);

        /// <summary>
        /// The only error flag without a matching Warning flag below, so this condition is reported
        /// from the Errors list alone.
        /// </summary>
        public bool WaitingListConflicts =>
            Errors.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingUserBookedMaxWaitlistItemsForOccurrence);


        /// <summary>
        /// The warning flags mirror the error flags one for one, testing the same enum values, but
        /// they scan Warnings. The same type can be an error on one response and a warning on
        /// another.
        /// </summary>
        public bool TimeFrameViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingTimeFrameViolated);

        public bool DailyBookingLimitViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingDailyBookingLimitReached);

        public bool DailyBookingServiceLimitViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingDailyBookingServiceLimitReached);

        public bool AlreadyCancelledWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceCancellingAlreadyCancelled);

        /// <summary>
        /// True when the Warnings list holds an UnknownError entry, which is separate from the
        /// UnknownError flag that reads Errors.
        /// </summary>
        public bool UnknownErrorWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.UnknownError);

        public bool DuplicatedBookingViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingDuplicatedBookingViolated);

        public bool AlreadyRefundedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceCancellingAlreadyRefunded);

        public bool FutureBookingLimitViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingFutureBookingLimitReached);

        public bool FutureBookingServiceLimitViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingFutureBookingServiceLimitReached);

        public bool LocationTrainersLimitExcessViolationWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingLocationTrainersLimitExcessViolation);

        public bool LocationClientsLimitExcessViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingLocationClientsLimitReached);

        public bool ClientAgeViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingClientAgeViolated);

        public bool StrikePeriodViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingStrikePeriodViolated);

        public bool SpotUnavailableWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingSpotUnavailable);

        public bool WaitListLimitWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingWaitlistLimitReached);

        public bool ClassHasAlreadyStartedViolationWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingAfterOccurrenceStartedTimePassed);

        public bool WaitListNotEnabledWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingWaitlistIsNotEnabled);

        public bool AttendeesCountViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceAttendeesCountViolated);

        public bool WorkingHoursViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingWorkingHoursViolated);

        public bool CreditsViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingCreditsViolated);

        public bool AlreadyBookedViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingClientAlreadyBooked);

        public bool CreditsCannotUsedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingServiceIsNotAllowForCreditSource);

        /// <summary>
        /// Last of the warning flags; any new enum value needs its own error flag, and its own
        /// warning flag if wanted, since nothing here maps types generically.
        /// </summary>
        public bool ScheduleViolatedWarning =>
            Warnings.Any(e => e.Type == Brasalia.Core.Api.Models.Serialize.Error.Index.TypeEnum.OccurrenceBookingScheduleViolatedFromOtherBooking);

        /// <summary>
        /// The TimeSpan constructor normalizes overflowing minutes, so 1 hour and 90 minutes gives
        /// 02:30:00. Both fields are cast from Int64 to int before the call.
        /// </summary>
        public TimeSpan Duration => new TimeSpan((int)DurationInHours, (int)DurationInMinutes, 0);

        /// <summary>
        /// String == is an ordinal comparison, so "Gym" and "Gym" gives "Gym", while "Gym" and
        /// "Studio 2" gives "Gym (Studio 2)". A null SubLocationName with a non-null LocationName
        /// gives "Gym ()", because interpolation turns null into an empty string.
        /// </summary>
        public string Place => (LocationName == SubLocationName) ? LocationName : $"{LocationName} ({SubLocationName})";

        /// <summary>
        /// Only the start time is tested, so an occurrence that has begun but not yet finished
        /// already counts as past. The value can change between reads as the clock advances.
        /// </summary>
        public bool IsPast => OccursAt < DateTime.UtcNow;
    }
}
