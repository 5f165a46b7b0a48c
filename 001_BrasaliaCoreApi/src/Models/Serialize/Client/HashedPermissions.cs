using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brasalia.Core.Api.Models.Serialize.Client
{
    /// <summary>
    /// Whom a user lets book for them and whose emails they receive, by user id.
    /// </summary>
    public class HashedPermissions
    {
        #region BookFor

        [JsonProperty(PropertyName = @"book_for")]
        public List<long> BookFor { get; set; }

        #endregion

        #region EmailRedirectionFor

        [JsonProperty(PropertyName = @"email_redirection_for")]
        public List<long> EmailRedirectionFor { get; set; }

        #endregion
    }
}
