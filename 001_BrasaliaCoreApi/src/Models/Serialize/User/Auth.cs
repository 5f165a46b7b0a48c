/*
 * Deserialized user record. The sign-in response carries it as user and as the items of users, and
 * Session keeps one as the current user.
 */
namespace Brasalia.Core.Api.Models.Serialize.User

{
    public class Auth
    {
        #region Id

        [Newtonsoft.Json.JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region AltId

        [Newtonsoft.Json.JsonProperty(PropertyName = @"alt_id")]
        public string AltId { get; set; }

        #endregion

        #region ClubId

        /// <summary>
        /// This is not nullable, so a missing club_id deserializes as 0, not null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = @"club_id")]
        public long ClubId { get; set; }

        #endregion

        #region Name

        [Newtonsoft.Json.JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion

        #region Email

        [Newtonsoft.Json.JsonProperty(PropertyName = @"email")]
        public string Email { get; set; }

        #endregion

        #region ImageUrl

        [Newtonsoft.Json.JsonProperty(PropertyName = @"image_url")]
        public string ImageUrl { get; set; }

        #endregion

        #region Cover Photo Url

        [Newtonsoft.Json.JsonProperty(PropertyName = @"cover_photo_url")]
        public string CoverPhotoUrl { get; set; }

        #endregion

        #region Type

        /// <summary>
        /// Read through UserTypeEnum, so the mapping from JSON values to members depends on how
        /// that enum is declared.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = @"type")]
        public UserTypeEnum Type { get; set; }

        #endregion

        #region HomeLocationId

        /// <summary>
        /// This is nullable, so an absent or null home_location_id stays null, unlike ClubId.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = @"home_location_id")]
        public long? HomeLocationId { get; set; }

        #endregion

        [Newtonsoft.Json.JsonProperty(PropertyName = @"club_name")]
        public string ClubName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = @"access_pin")]
        public string AccessPin { get; set; }
    }
}
