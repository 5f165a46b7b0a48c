/*
 * Builds a stats tick body: a feature name, an operation name, a status and a list of data items,
 * all nested under tick. FeatureName is an enum, so its wire string comes from its EnumMember
 * value, while OperationName and Status are plain strings passed through unchanged.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Stats.Create
{
    public class Request : RequestMessage
    {
        #region Tick

        [JsonProperty(PropertyName = @"tick")]
        public TickHash Tick { get; set; }

        #endregion

        public class TickHash
        {
            #region Feature Name

            [JsonProperty(PropertyName = @"feature_name")]
            public FeatureNameEnum FeatureName { get; set; }

            public enum FeatureNameEnum
            {
                [EnumMember(Value = @"none")]
                None,
                [EnumMember(Value = @"application")]
                Application,
                [EnumMember(Value = @"workouts")]
                Workouts,
                [EnumMember(Value = @"announcements")]
                Announcements,
                [EnumMember(Value = @"notifications")]
                Notifications
            }

            #endregion

            #region Operation Name

            /// <summary>
            /// Typed as string, so any text is sent exactly as given, with no check against the
            /// enum below.
            /// </summary>
            [JsonProperty(PropertyName = @"operation_name")]
            public string OperationName { get; set; }

            /// <summary>
            /// Lists each operation with its snake_case wire string, for example PreviewExercise as
            /// preview_exercise and WorkoutEnd as workout_end.
            /// </summary>
            public enum OperationNameEnum
            {
                [EnumMember(Value = @"none")]
                None,
                [EnumMember(Value = @"play")]
                Play,
                [EnumMember(Value = @"open")]
                Open,
                [EnumMember(Value = @"view")]
                View,
                [EnumMember(Value = @"preview")]
                Preview,
                [EnumMember(Value = @"preview_exercise")]
                PreviewExercise,
                [EnumMember(Value = @"start")]
                Start,
                [EnumMember(Value = @"skip")]
                Skip,
                [EnumMember(Value = @"exercise_end")]
                ExerciseEnd,
                [EnumMember(Value = @"workout_end")]
                WorkoutEnd,
                [EnumMember(Value = @"play_video")]
                PlayVideo,
                [EnumMember(Value = @"add_favorite")]
                AddFavorite,
                [EnumMember(Value = @"receive")]
                Receive,
                [EnumMember(Value = @"disable")]
                Disable
            }

            #endregion

            #region Status

            [JsonProperty(PropertyName = @"status")]
            public string Status { get; set; }

            #endregion

            #region Data Items

            /// <summary>
            /// Each DataItem points at one record by id and type; an unset list stays null.
            /// </summary>
            [JsonProperty(PropertyName = @"data_items")]
            public List<DataItem> DataItems { get; set; }

            #endregion
        }
    }
}
