/*
 * Holds the club-wide settings read after sign-in: locales, default cover images, access control,
 * interval values, social links and the nested wallet settings. It derives from ResponseMessage,
 * so it also carries that class's members, and Clubs.Settings.Response wraps it under "settings".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.Club
{
    /// <summary>
    /// Club-wide settings read after sign-in (/clubs/settings).
    /// </summary>
    public class Settings : ResponseMessage
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Locale

        /// <summary>
        /// Locale is one string and OtherLocales a list; the list is null when "other_locales" is
        /// absent.
        /// </summary>
        [JsonProperty(PropertyName = @"locale")]
        public string Locale { get; set; }

        #endregion

        #region OtherLocales

        [JsonProperty(PropertyName = @"other_locales")]
        public List<string> OtherLocales { get; set; }

        #endregion

        #region TrainerDefaultCoverWallUrl

        [JsonProperty(PropertyName = @"trainer_default_cover_wall_url")]
        public string TrainerDefaultCoverWallUrl { get; set; }

        #endregion

        #region ClientDefaultCoverWallUrl

        [JsonProperty(PropertyName = @"client_default_cover_wall_url")]
        public string ClientDefaultCoverWallUrl { get; set; }

        #endregion

        #region AccessControlEnabled

        /// <summary>
        /// These are a non-nullable bool and ints, so missing keys read as false and 0.
        /// </summary>
        [JsonProperty(PropertyName = @"access_control_enabled")]
        public bool AccessControlEnabled { get; set; }

        #endregion

        #region OtpInterval

        [JsonProperty(PropertyName = @"otp_interval")]
        public int OtpInterval { get; set; }

        #endregion

        #region BookingMinutesInterval

        [JsonProperty(PropertyName = @"booking_minutes_interval")]
        public int BookingMinutesInterval { get; set; }

        #endregion

        #region FacebookUrl

        /// <summary>
        /// Each link is left null when its key is missing.
        /// </summary>
        [JsonProperty(PropertyName = @"facebook_url")]
        public string FacebookUrl { get; set; }

        #endregion

        #region InstagramUrl

        [JsonProperty(PropertyName = @"instagram_url")]
        public string InstagramUrl { get; set; }

        #endregion

        #region TwitterUrl

        [JsonProperty(PropertyName = @"twitter_url")]
        public string TwitterUrl { get; set; }

        #endregion

        #region WalletSettings

        /// <summary>
        /// WalletSettings is null when the reply has no "wallet_settings", so callers must check it
        /// before reading WalletEnabled.
        /// </summary>
        [JsonProperty(PropertyName = @"wallet_settings")]
        public WalletSettings WalletSettings { get; set; }

        #endregion
    }
}
