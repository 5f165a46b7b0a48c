/*
 * One shop category of a content provider, with its logo, starred flag and product count.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.ContentProviderCategory
{
    /// <summary>
    /// A shop category of a content provider.
    /// </summary>
    public class Index
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Name

        [JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion

        #region LogoUrl

        [JsonProperty(PropertyName = @"logo_url")]
        public string LogoUrl { get; set; }

        #endregion

        #region Starred

        /// <summary>
        /// Starred is false when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = @"starred")]
        public bool Starred { get; set; }

        #endregion

        #region ProductsCount

        /// <summary>
        /// ProductsCount is a long taken as the server reports it; a missing key reads as 0.
        /// </summary>
        [JsonProperty(PropertyName = @"products_count")]
        public long ProductsCount { get; set; }

        #endregion
    }
}
