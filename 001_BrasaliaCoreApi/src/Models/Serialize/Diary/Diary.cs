/*
 * Serialisable body of a new diary entry: a category plus the exercise result it records, each
 * under its own JSON key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.Diary
{
    /// <summary>
    /// A new diary entry.
    /// </summary>
    public class Diary
    {
        #region Category

        /// <summary>
        /// Serialised as "category"; DiaryCategory has only the Excercise member.
        /// </summary>
        [JsonProperty(PropertyName = @"category")]
        public DiaryCategory Category { get; set; }

        #endregion

        #region ExcerciseDiaryAttributes

        /// <summary>
        /// The JSON key keeps the "excercise" spelling, so renaming it would change the key that is
        /// written and read.
        /// </summary>
        [JsonProperty(PropertyName = @"excercise_diary_attributes")]
        public ExcerciseDiaryAttributes ExcerciseDiaryAttributes { get; set; }

        #endregion
    }
}
