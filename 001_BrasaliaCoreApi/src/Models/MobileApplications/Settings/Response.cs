/*
 * Holds the app layout lists from one reply; each is left null when its key is missing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.MobileApplications.Settings
{
    /// <summary>
    /// The club's app layout: section titles and categories, home buttons and workout area entries.
    /// </summary>
    public class Response : ResponseMessage
    {
        #region Sections

        [JsonProperty(PropertyName = @"sections")]
        public List<Serialize.MobileApplicationSection.Index> Sections { get; set; }

        #endregion

        #region Buttons

        /// <summary>
        /// Buttons and CustomButtons share one element type and differ only by the JSON key they
        /// are read from.
        /// </summary>
        [JsonProperty(PropertyName = @"buttons")]
        public List<Serialize.MobileApplicationButton.Index> Buttons { get; set; }

        #endregion

        #region CustomButtons

        [JsonProperty(PropertyName = @"custom_buttons")]
        public List<Serialize.MobileApplicationButton.Index> CustomButtons { get; set; }

        #endregion

        #region Workouts

        /// <summary>
        /// Workout entries use MobileApplicationWorkout.Index, separate from the button lists.
        /// </summary>
        [JsonProperty(PropertyName = @"workouts")]
        public List<Serialize.MobileApplicationWorkout.Index> Workouts { get; set; }

        #endregion
    }
}
