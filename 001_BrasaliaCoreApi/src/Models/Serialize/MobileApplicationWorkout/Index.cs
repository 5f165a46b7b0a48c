using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.MobileApplicationWorkout
{
    /// <summary>
    /// An entry of the app's workout area and whether it is shown.
    /// </summary>
    public class Index
    {
        #region Button

        [JsonProperty(PropertyName = @"button")]
        public Button Button { get; set; }

        #endregion

        #region Title

        [JsonProperty(PropertyName = @"title")]
        public string Title { get; set; }

        #endregion

        #region Visible

        [JsonProperty(PropertyName = @"visible")]
        public bool Visible { get; set; }

        #endregion
    }
}
