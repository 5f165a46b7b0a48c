/*
 * Names the kind of page a confirmation leads to, with each EnumMember value as the snake_case
 * string used in JSON.
 */
using System.Runtime.Serialization;

namespace Brasalia.Core.Api.Models.Serialize.Confirmation
{
    /// <summary>
    /// Which page handles the confirmation.
    /// </summary>
    public enum ActualConfirmationTypeEnum
    {
        /// <summary>
        /// None is 0 and has no EnumMember string, so it is the value of an unset property.
        /// </summary>
        None,
        [EnumMember(Value = @"guidelines")]
        Guidelines,
        [EnumMember(Value = @"select_home_club_on_reactivate")]
        SelectHomeClubOnReactivate,
        /// <summary>
        /// The four location_and_phone members pair an email or SMS channel with a pending or
        /// active state.
        /// </summary>
        [EnumMember(Value = @"location_and_phone_confirmation_email_whilst_pending")]
        LocationAndPhoneConfirmationEmailWhilstPending,
        [EnumMember(Value = @"location_and_phone_confirmation_sms_whilst_pending")]
        LocationAndPhoneConfirmationSmsWhilstPending,
        [EnumMember(Value = @"location_and_phone_confirmation_email_whilst_active")]
        LocationAndPhoneConfirmationEmailWhilstActive,
        [EnumMember(Value = @"location_and_phone_confirmation_sms_whilst_active")]
        LocationAndPhoneConfirmationSmsWhilstActive,
        [EnumMember(Value = @"temporary_password_whilst_active")]
        TemporaryPasswordWhilstActive,
        [EnumMember(Value = @"questionnaire_with_supports_signup")]
        QuestionnaireWithSupportsSignup,
        /// <summary>
        /// WelcomeSlidesInitial is last; adding members after it keeps the earlier numeric values.
        /// </summary>
        [EnumMember(Value = @"welcome_slides_initial")]
        WelcomeSlidesInitial
    }
}
