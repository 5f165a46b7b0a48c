using SQLite;

namespace Member.Base.Pages.Announcement
{
    /// <summary>
    /// Local record of whether the member has opened an announcement, keyed by its id.
    /// </summary>
    [Table("AnnouncementLocal")]
    public class AnnouncementLocal
    {
        [PrimaryKey]
        public long Id { get; set; }

        public bool Opened { get; set; }
    }
}
