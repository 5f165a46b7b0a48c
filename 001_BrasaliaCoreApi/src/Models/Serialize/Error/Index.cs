/*
 * One entry of a reply's error list, read from JSON: the field it concerns (on), a coded kind
 * (type), the offending value and a readable message. Profile.Form keeps a list of these under
 * "errors". The nested TypeEnum maps each code string to a member through EnumMember, so handling
 * a new code means adding a member with that exact string.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Serialize.Error
{
    /// <summary>
    /// One error of a reply: the field it is on and what is wrong with it.
    /// </summary>
    public class Index
    {
        #region On

        /// <summary>
        /// Name of the field the error is on, as plain text, with no link to any property here.
        /// </summary>
        [JsonProperty(PropertyName = @"on")]
        public string On { get; set; }

        #endregion

        #region Type

        /// <summary>
        /// Parsed into TypeEnum; the incoming string must match a member's EnumMember value to pick
        /// that member.
        /// </summary>
        [JsonProperty(PropertyName = @"type")]
        public TypeEnum Type { get; set; }

        #endregion

        #region Value

        /// <summary>
        /// Kept as a string whatever the type of the field it came from.
        /// </summary>
        [JsonProperty(PropertyName = @"value")]
        public string Value { get; set; }

        #endregion

        #region Message

        /// <summary>
        /// Free text, separate from the coded Type.
        /// </summary>
        [JsonProperty(PropertyName = @"message")]
        public string Message { get; set; }

        #endregion

        /// <summary>
        /// Error kinds the server names in "type"; an unknown one reads as None.
        /// </summary>
        public enum TypeEnum
        {
            /// <summary>
            /// First member, value 0, so it is what Type holds on a new Index before anything is
            /// set; it has no EnumMember string.
            /// </summary>
            None,
            /// <summary>
            /// The only upper-case string here; this and the next two members all describe a lack
            /// of credit under different codes.
            /// </summary>
            [EnumMember(Value = @"INSUFFICIENT_CREDIT")]
            INSUFFICIENTCREDIT,
            [EnumMember(Value = @"insufficient_credits")]
            InsufficientCredits,
            [EnumMember(Value = @"not_enough_credits")]
            NotEnoughCredits,
            /// <summary>
            /// Codes from here through OccurrenceCancellingAlreadyRefunded concern booking or
            /// cancelling an occurrence.
            /// </summary>
            [EnumMember(Value = @"occurrence_attendees_count_violated")]
            OccurrenceAttendeesCountViolated,
            [EnumMember(Value = @"occurrence_booking_after_occurrence_started_time_passed")]
            OccurrenceBookingAfterOccurrenceStartedTimePassed,
            [EnumMember(Value = @"occurrence_booking_client_age_violated")]
            OccurrenceBookingClientAgeViolated,
            [EnumMember(Value = @"occurrence_booking_client_already_booked")]
            OccurrenceBookingClientAlreadyBooked,
            [EnumMember(Value = @"occurrence_booking_credits_violated")]
            OccurrenceBookingCreditsViolated,
            [EnumMember(Value = @"occurrence_booking_daily_booking_limit_reached")]
            OccurrenceBookingDailyBookingLimitReached,
            [EnumMember(Value = @"occurrence_booking_daily_booking_service_limit_reached")]
            OccurrenceBookingDailyBookingServiceLimitReached,
            [EnumMember(Value = @"occurrence_booking_duplicated_booking_violated")]
            OccurrenceBookingDuplicatedBookingViolated,
            [EnumMember(Value = @"occurrence_booking_future_booking_limit_reached")]
            OccurrenceBookingFutureBookingLimitReached,
            [EnumMember(Value = @"occurrence_booking_future_booking_service_limit_reached")]
            OccurrenceBookingFutureBookingServiceLimitReached,
            [EnumMember(Value = @"occurrence_booking_location_clients_limit_reached")]
            OccurrenceBookingLocationClientsLimitReached,
            [EnumMember(Value = @"occurrence_booking_location_trainers_limit_excess_violation")]
            OccurrenceBookingLocationTrainersLimitExcessViolation,
            [EnumMember(Value = @"occurrence_booking_schedule_violated_from_other_booking")]
            OccurrenceBookingScheduleViolatedFromOtherBooking,
            [EnumMember(Value = @"occurrence_booking_service_is_not_allow_for_credit_source")]
            OccurrenceBookingServiceIsNotAllowForCreditSource,
            [EnumMember(Value = @"occurrence_booking_spot_unavailable")]
            OccurrenceBookingSpotUnavailable,
            [EnumMember(Value = @"occurrence_booking_strike_period_violated")]
            OccurrenceBookingStrikePeriodViolated,
            [EnumMember(Value = @"occurrence_booking_time_frame_violated")]
            OccurrenceBookingTimeFrameViolated,
            [EnumMember(Value = @"occurrence_booking_user_booked_max_waitlist_items_for_occurrence")]
            OccurrenceBookingUserBookedMaxWaitlistItemsForOccurrence,
            [EnumMember(Value = @"occurrence_booking_waitlist_is_not_enabled")]
            OccurrenceBookingWaitlistIsNotEnabled,
            [EnumMember(Value = @"occurrence_booking_waitlist_limit_reached")]
            OccurrenceBookingWaitlistLimitReached,
            [EnumMember(Value = @"occurrence_booking_working_hours_violated")]
            OccurrenceBookingWorkingHoursViolated,
            [EnumMember(Value = @"occurrence_cancelling_already_cancelled")]
            OccurrenceCancellingAlreadyCancelled,
            [EnumMember(Value = @"occurrence_cancelling_already_refunded")]
            OccurrenceCancellingAlreadyRefunded,
            /// <summary>
            /// Outside the occurrence group: a location rule and a catch-all unknown_error.
            /// </summary>
            [EnumMember(Value = @"service_location_violation")]
            ServiceLocationViolation,
            [EnumMember(Value = @"unknown_error")]
            UnknownError,
            /// <summary>
            /// The string starts with a digit, which a C# identifier cannot, so the member name
            /// begins with an underscore.
            /// </summary>
            [EnumMember(Value = @"3d_secure_required")]
            _3DSecure_Required,
            /// <summary>
            /// The last five codes are field validation kinds (blank, invalid, taken, too_short,
            /// confirmation), read together with On to tell which field failed.
            /// </summary>
            [EnumMember(Value = @"blank")]
            Blank,
            [EnumMember(Value = @"invalid")]
            Invalid,
            [EnumMember(Value = @"taken")]
            Taken,
            [EnumMember(Value = @"too_short")]
            TooShort,
            [EnumMember(Value = @"confirmation")]
            Confirmation
        }
    }
}
