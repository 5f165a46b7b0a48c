/*
 * Keeps the chosen location, all locations, the regions and default tag ids, plus a fixed All
 * Clubs entry with Id -1 that the constructor does not add to All.
 */
using Brasalia.Core.Api.Models.Serialize.Location;

using System.Collections.Generic;
using System.Linq;

namespace Brasalia.Core.Api
{
    public class Locations
    {
        #region Current

        public Index Current { get; set; }

        #endregion

        #region All

        public List<Index> All { get; }

        #endregion

        #region NullLocation

        public Index NullLocation { get; }

        #endregion

        #region Regions

        public List<Models.Serialize.Region.Index> Regions { get; }

        /// <summary>
        /// Compares each region id with Current.RegionId. When Current is null, the comparison with
        /// null is false for every region, so the result is null, just as when no region matches.
        /// </summary>
        public Models.Serialize.Region.Index CurrentRegion => Regions?.FirstOrDefault(x => x.Id == Current?.RegionId);

        #endregion

        #region DefaultTagIds

        public long[] DefaultTagIds { get; set; }

        #endregion

        public Locations()
        {
            All      = new List<Index>();
            Regions  = new List<Models.Serialize.Region.Index>();
            NullLocation = new Index
            {
                Name      = "All Clubs",
                ShortCode = "All",
                Id        = -1
            };
        }
    }
}
