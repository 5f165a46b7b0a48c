/*
 * Table row that keeps a session's user, club, club settings, product types, app settings and
 * content providers as JSON strings, plus the user locale. The typed properties deserialize their
 * string again on every read, so each read builds a new object, and changes made to that object
 * are not written back to the column.
 */
using System.Collections.Generic;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Models.Serialize.ContentProviderCategory;
using Newtonsoft.Json;
using SQLite;
using AppSettingsResponse = Brasalia.Core.Api.Models.MobileApplications.Settings.Response;

namespace Member.Base.Models.Settings
{
    /// <summary>
    /// Legacy database row of the signed-in session; BaseSqliteStorage moves it into preferences.
    /// The objects are kept as JSON text in the *Blobbed columns.
    /// </summary>
    [Table("AutoLoginSettings")]
    public class AutoLoginSettings
    {
        /// <summary>
        /// The Blobbed strings are the stored values; code reads them through the typed properties
        /// below.
        /// </summary>
        public string UserBlobbed { get; set; }
        public string ClubBlobbed { get; set; }
        public string ClubSettingsBlobbed { get; set; }
        public string ProductTypesBlobbed { get; set; }
        public string AppSettingsBlobbed { get; set; }
        public string ContentProvidersBlobbed { get; set; }
        public string UserLocale { get; set; }

        public Brasalia.Core.Api.Models.Serialize.User.Auth User => Read<Brasalia.Core.Api.Models.Serialize.User.Auth>(UserBlobbed);
        public Brasalia.Core.Api.Models.Serialize.Club.Auth Club => Read<Brasalia.Core.Api.Models.Serialize.Club.Auth>(ClubBlobbed);
        public Brasalia.Core.Api.Models.Serialize.Club.Settings ClubSettings => Read<Brasalia.Core.Api.Models.Serialize.Club.Settings>(ClubSettingsBlobbed);
        public List<TypeEnum> ProductTypes => Read<List<TypeEnum>>(ProductTypesBlobbed);
        public AppSettingsResponse AppSettings => Read<AppSettingsResponse>(AppSettingsBlobbed);
        public ContentProviders ContentProviders => Read<ContentProviders>(ContentProvidersBlobbed);

        /// <summary>
        /// A null column gives the type's default, which is null for these types; a non-null string
        /// goes through JsonConvert, which throws on malformed JSON.
        /// </summary>
        private static T Read<T>(string json) => json == null ? default : JsonConvert.DeserializeObject<T>(json);
    }
}
