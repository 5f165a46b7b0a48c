namespace Member.Base.Pages.Announcement
{
    /// <summary>
    /// A view an app registers to be added under an announcement category's list.
    /// </summary>
    public interface IEscapeAnnouncementCategoryPageFooter
    {
    }
}
