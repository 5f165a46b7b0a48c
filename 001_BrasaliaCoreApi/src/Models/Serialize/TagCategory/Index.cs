/*
 * Deserialized tag category: an id, a disabled flag, translations whose values each carry a name,
 * a list of TagEntityType entries and a logo url.
 */
using System.Collections.Generic;
using Brasalia.Core.Api.Models.Serialize.Tag;
using Newtonsoft.Json;

namespace Brasalia.Core.Api.Models.Serialize.TagCategory
{
    public class Lang
    {
        #region Name

        [JsonProperty(PropertyName = @"name")]
        public string Name { get; set; }

        #endregion
    }

    public class Index
    {
        #region Id

        [JsonProperty(PropertyName = @"id")]
        public long Id { get; set; }

        #endregion

        #region Disabled

        [JsonProperty(PropertyName = @"disabled")]
        public bool Disabled { get; set; }

        #endregion

        #region Translations

        /// <summary>
        /// The keys come straight from the JSON object. A category with no entry for a given key
        /// has no name for it, because nothing here falls back to another entry.
        /// </summary>
        [JsonProperty(PropertyName = @"translations")]
        public Dictionary<string, Lang> Translations { get; set; }

        #endregion

        #region TagCategoryEntities

        [JsonProperty(PropertyName = @"tag_category_entities")]
        public List<TagEntityType> TagCategoryEntities { get; set; }

        #endregion

        #region LogoUrl

        [JsonProperty(PropertyName = @"logo_url")]
        public string LogoUrl { get; set; }

        #endregion
    }
}
