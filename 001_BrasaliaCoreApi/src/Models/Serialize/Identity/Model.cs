/*
 * JSON shape of one identity held by a user: its value, owner id and last update time, with the
 * full identity type nested rather than given by id.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.Identity
{
    /// <summary>
    /// One access identity (card number or device id) of a user.
    /// </summary>
    public class Model
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Value

        [JsonProperty(PropertyName = @"value")]
        public string Value { get; set; }

        #endregion

        #region UserId

        [JsonProperty(PropertyName = @"user_id")]
        public long UserId { get; set; }

        #endregion

        #region UpdatedAt

        /// <summary>
        /// Non-nullable, so a missing updated_at leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = @"updated_at")]
        public DateTime UpdatedAt { get; set; }

        #endregion

        #region IdentitiesType

        [JsonProperty(PropertyName = @"identities_type")]
        public IdentitiesType.Model IdentitiesType { get; set; }

        #endregion
    }
}
