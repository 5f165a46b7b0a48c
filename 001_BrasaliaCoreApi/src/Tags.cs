/*
 * Groups tags under shared names and images, keeping the list of groups and the one that is
 * chosen.
 */
using Brasalia.Core.Api.Models.Serialize.Tag;

using System;
using System.Collections.Generic;

namespace Brasalia.Core.Api
{
    public class Tags
    {
        public class CombinedTag
        {
            #region Name

            public string Name { get; set; }

            #endregion

            #region TagImageUrl

            public string TagImageUrl { get; set; }

            #endregion

            #region All

            public List<Models.Serialize.Tag.Index> All { get; set; }

            #endregion
        }

        #region All

        public List<CombinedTag> All { get; private set; }

        #endregion

        #region Current

        public CombinedTag Current { get; set; }


        #endregion

        /// <summary>
        /// Stores the given list by reference, so later changes to that list show through All; All
        /// stays null until this runs.
        /// </summary>
        public virtual void SetTags(List<CombinedTag> all)
        {
            All = all;
        }

    }
}
