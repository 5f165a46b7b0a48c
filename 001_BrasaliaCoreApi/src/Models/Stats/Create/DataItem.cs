/*
 * One stats data item: an optional id and an optional type naming the kind of record it points to.
 */
using System.Runtime.Serialization;
using Brasalia.Core.Api.Models.Sessions.Auth;
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Stats.Create
{
    public class DataItem
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long? Id { get; set; }

        #endregion

        #region Type

        [JsonProperty(PropertyName = @"type")]
        public TypeEnum? Type { get; set; }

        /// <summary>
        /// The EnumMember values are the strings a string enum converter writes, such as
        /// Heritage::Workouts::Workout; without such a converter, Newtonsoft writes the numeric
        /// value.
        /// </summary>
        public enum TypeEnum
        {
            [EnumMember(Value = @"none")]
            None,
            [EnumMember(Value = @"Heritage::Workouts::Workout")]
            Heritage_Workouts_Workout,
            [EnumMember(Value = @"Heritage::Media::Announcement")]
            Heritage_Media_Announcement,
            [EnumMember(Value = @"Communication::Communication")]
            HeritageMediaCommunication
        }

        #endregion
    }
}
