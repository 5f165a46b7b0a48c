/*
 * Holds a settable list of club lookups; it starts out null.
 */
namespace Brasalia.Core.Api
{
    public class ContentProviders
    {
        #region All

        public System.Collections.Generic.List<Models.Serialize.Club.Lookup> All { get; set; }

        #endregion
    }
}
