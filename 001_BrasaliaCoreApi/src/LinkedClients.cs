/*
 * Tracks the chosen linked client and the full list. The list starts empty and is filled in place,
 * since its setter is private.
 */
using Brasalia.Core.Api.Models.Serialize.Client;

using System.Collections.Generic;

namespace Brasalia.Core.Api
{
    public class LinkedClients
    {
        #region Current

        public Index Current { get; set; }

        #endregion

        #region All

        public List<Index> All { get; private set; }

        public LinkedClients()
        {
            All = new List<Index>();
        }

        #endregion
    }
}
