/*
 * Workout details: everything in the list model, plus a video link and the Excercise.Show entries
 * sent under excercises.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Member.Base.Api.Models.Serialize.Workout
{
    /// <summary>
    /// A workout with its exercises.
    /// </summary>
    public class Show : Index
    {
        [JsonProperty("video_url")]
        public string VideoUrl { get; set; }

        [JsonProperty("excercises")]
        public List<Excercise.Show> Excercises { get; set; }
    }
}
