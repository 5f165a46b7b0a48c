/*
 * JSON shape of the exercise result inside a diary entry: the workout and exercise it belongs to,
 * and the sets, reps and weight performed.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.Diary
{
    /// <summary>
    /// The exercise result of a diary entry.
    /// </summary>
    public class ExcerciseDiaryAttributes
    {
        #region WorkoutId

        [JsonProperty(PropertyName = @"workout_id")]
        public long WorkoutId { get; set; }

        #endregion

        #region ExcerciseId

        [JsonProperty(PropertyName = @"excercise_id")]
        public long ExcerciseId { get; set; }

        #endregion

        #region Sets

        /// <summary>
        /// Sets, reps and weight are strings, so whatever text is given passes through with no
        /// numeric check here.
        /// </summary>
        [JsonProperty(PropertyName = @"sets")]
        public string Sets { get; set; }

        #endregion

        #region Reps

        [JsonProperty(PropertyName = @"reps")]
        public string Reps { get; set; }

        #endregion

        #region Weight

        [JsonProperty(PropertyName = @"weight")]
        public string Weight { get; set; }

        #endregion
    }
}
