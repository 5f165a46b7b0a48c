/*
 * Nullable filters for the diary list, so an unset filter differs from false or zero.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Diaries.Index
{
    public class UnifiedFiltersHash
    {
        #region Deleted

        /// <summary>
        /// Without per-property NullValueHandling, unset filters are sent as null unless the
        /// serializer settings drop them.
        /// </summary>
        [JsonProperty(PropertyName = @"deleted")]
        public bool? Deleted { get; set; }

        #endregion

        #region ExerciseId

        [JsonProperty(PropertyName = @"exercise_id")]
        public long? ExerciseId { get; set; }

        #endregion

        #region WorkoutId

        [JsonProperty(PropertyName = @"workout_id")]
        public long? WorkoutId { get; set; }

        #endregion
    }
}
