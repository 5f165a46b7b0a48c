using System.Collections.Generic;
using System.Linq;
using Brasalia.Core.Api.Models.Serialize.Tag;

namespace Member.Base.Helpers
{
    /// <summary>
    /// Picks tags out of a list by their tag category.
    /// </summary>
    public static class TagsHelper
    {
        /// <summary>
        /// The tags of the given category, in list order; none for a null list.
        /// </summary>
        public static List<Index> GetSpecificTagsByCategory(this List<Index> tags, long categoryId)
        {
            return tags?.Where(x => x.TagCategory?.Id == categoryId).ToList() ?? new List<Index>();
        }
    }
}
