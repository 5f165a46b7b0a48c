/*
 * JSON shape of one identity type a club offers, as listed in the club identity types reply. It
 * gives the entity kind and how many of that identity a client may hold.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.IdentitiesType
{
    /// <summary>
    /// A kind of access identity the club accepts, with its per-client limits.
    /// </summary>
    public class Model
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Name

        [JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion

        #region EntityType

        [JsonProperty(PropertyName = @"entity_type")]
        public EntityTypeEnum EntityType { get; set; }

        #endregion

        #region MaxPerClient

        [JsonProperty(PropertyName = @"max_per_client")]
        public long MaxPerClient { get; set; }

        #endregion

        #region MinDaysBetweenChanges

        /// <summary>
        /// Whole days a client must wait between changes; an int, while the other numbers here are
        /// long.
        /// </summary>
        [JsonProperty(PropertyName = @"min_days_between_changes")]
        public int MinDaysBetweenChanges { get; set; }

        #endregion
    }
}
