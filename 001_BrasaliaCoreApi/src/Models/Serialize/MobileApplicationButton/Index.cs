/*
 * JSON shape of one configured app button. It pairs the slot it fills (Button) and the section it
 * leads to (Section), both enums from MobileApplicationSection, with its position, texts and icon.
 * AreaSection and ServiceCategory carry extra detail about the target.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.MobileApplicationButton
{
    /// <summary>
    /// A configured button of the app: which slot, where it leads, and its label.
    /// </summary>
    public class Index
    {
        #region Button

        [JsonProperty(PropertyName = @"button")]
        public MobileApplicationSection.Button Button { get; set; }

        #endregion

        #region Section

        [JsonProperty(PropertyName = @"section")]
        public MobileApplicationSection.Section Section { get; set; }

        #endregion

        #region Position

        /// <summary>
        /// A long with no ordering applied here; callers sort buttons by it if they need to.
        /// </summary>
        [JsonProperty(PropertyName = @"position")]
        public long Position { get; set; }

        #endregion

        #region Name

        [JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion

        #region Title

        [JsonProperty(PropertyName = @"title")]
        public string Title { get; set; }

        #endregion

        #region AreaSection

        [JsonProperty(PropertyName = @"area_section")]
        public AreaSection AreaSection { get; set; }

        #endregion

        #region ButtonIconUrl

        /// <summary>
        /// Icon address kept as text, not a Uri, so its format is not checked when it is read.
        /// </summary>
        [JsonProperty(PropertyName = @"button_icon_url")]
        public string ButtonIconUrl { get; set; }

        #endregion

        #region ServiceCategory

        [JsonProperty(PropertyName = @"service_category")]
        public ServiceCategory.Index ServiceCategory { get; set; }

        #endregion
    }
}
