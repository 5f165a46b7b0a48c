/*
 * Read-side shape of one logged exercise result: its id, when it was created and the sets, reps
 * and weight recorded.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.Diary
{
    /// <summary>
    /// One logged result of an exercise.
    /// </summary>
    public class Index
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region CreatedAt

        /// <summary>
        /// Nullable, so a null created_at reads as null instead of failing.
        /// </summary>
        [JsonProperty(PropertyName = @"created_at")]
        public DateTime? CreatedAt { get; set; }

        #endregion

        #region ExerciseSets

        /// <summary>
        /// Held as text, like the attributes sent on creation, but under exercise_ prefixed keys
        /// rather than plain sets, reps and weight.
        /// </summary>
        [JsonProperty(PropertyName = @"exercise_sets")]
        public string ExerciseSets { get; set; }

        #endregion

        #region ExerciseReps

        [JsonProperty(PropertyName = @"exercise_reps")]
        public string ExerciseReps { get; set; }

        #endregion

        #region ExerciseWeight

        [JsonProperty(PropertyName = @"exercise_weight")]
        public string ExerciseWeight { get; set; }

        #endregion
    }
}
