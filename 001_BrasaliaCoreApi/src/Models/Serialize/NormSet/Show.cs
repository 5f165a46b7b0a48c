/*
 * Maps a questionnaire to and from JSON under the keys "id" and "norms", with each question held
 * as a Norm.Show.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Serialize.NormSet
{
    /// <summary>
    /// A questionnaire: its questions (norms) in order.
    /// </summary>
    public class Show
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Norms

        /// <summary>
        /// When this list is serialized, each norm writes only the member's selected choices,
        /// because the Choices getter of Norm.Show filters on IsSelected.
        /// </summary>
        [JsonProperty(PropertyName = @"norms")]
        public List<Norm.Show> Norms { get; set; }

        #endregion
    }
}
