using SQLite;

namespace Member.Base.Models.Settings
{
    /// <summary>
    /// Legacy database row of the stopwatch settings; BaseSqliteStorage moves it into preferences.
    /// </summary>
    [Table("Stopwatch")]
    public class Stopwatch
    {
        public bool Countdown { get; set; }
    }
}
