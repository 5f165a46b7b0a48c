using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace Member.Base.Models.Settings
{
    /// <summary>
    /// A workout's saved music choice, keyed by the workout id.
    /// </summary>
    [Table("WorkoutSettings")]
    public class WorkoutSettings
    {
        [PrimaryKey]
        public long Id { get; set; }

        /// <summary>
        /// The song ids as JSON text.
        /// </summary>
        public string SongIdsBlobbed { get; set; }

        [Ignore]
        public List<string> SongIds
        {
            get => SongIdsBlobbed == null ? null : JsonConvert.DeserializeObject<List<string>>(SongIdsBlobbed);
            set => SongIdsBlobbed = value == null ? null : JsonConvert.SerializeObject(value);
        }
    }
}
