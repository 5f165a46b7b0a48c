/*
 * Describes a linked client as read from JSON and stored in SQLite by Id; the permissions object
 * is kept out of the table.
 */
using Newtonsoft.Json;
using SQLite;

namespace Brasalia.Core.Api.Models.Serialize.Client
{
    /// <summary>
    /// A client linked to the signed-in user.
    /// </summary>
    public class Index
    {
        #region Id

        /// <summary>
        /// The server Id is the primary key itself, so storing the same client again targets the
        /// same row.
        /// </summary>
        [JsonProperty(PropertyName = @"id")]
        [PrimaryKey]
        public long Id { get; set; }

        #endregion

        #region Name

        [JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion

        #region Email

        [JsonProperty(PropertyName = @"email")]
        public string Email { get; set; }

        #endregion

        #region ImageUrl

        [JsonProperty(PropertyName = @"image_url")]
        public string ImageUrl { get; set; }

        #endregion

        #region Initials

        [JsonProperty(PropertyName = @"initials")]
        public string Initials { get; set; }

        #endregion

        #region HashedPermissions

        /// <summary>
        /// Ignore keeps this nested object out of SQLite, so a client read back from the table has
        /// it null.
        /// </summary>
        [JsonProperty(PropertyName = @"hashed_permissions")]
        [Ignore]
        public HashedPermissions HashedPermissions { get; set; }

        #endregion
    }
}
