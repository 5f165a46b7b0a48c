using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.MobileApplicationSection
{
    /// <summary>
    /// One app section with its title and the service categories it offers.
    /// </summary>
    public class Index
    {
        #region Section

        [JsonProperty(PropertyName = @"section")]
        public Section Section { get; set; }

        #endregion

        #region Title

        [JsonProperty(PropertyName = @"title")]
        public string Title { get; set; }

        #endregion

        #region ServiceCategories

        [JsonProperty(PropertyName = @"service_categories")]
        public List<ServiceCategory.Index> ServiceCategories { get; set; }

        #endregion
    }
}
