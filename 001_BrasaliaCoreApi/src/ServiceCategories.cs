/*
 * Holds the service category list and the chosen one; both stay null until assigned.
 */
using System.Collections.Generic;

namespace Brasalia.Core.Api
{
    public class ServiceCategories
    {
        #region All

        public List<Models.Serialize.ServiceCategory.Index> All { get; set; }

        #endregion

        #region Current

        public Models.Serialize.ServiceCategory.Index Current { get; set; }


        #endregion
    }
}
