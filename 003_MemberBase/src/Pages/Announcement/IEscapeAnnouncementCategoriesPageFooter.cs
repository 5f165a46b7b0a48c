namespace Member.Base.Pages.Announcement
{
    /// <summary>
    /// A view an app registers to be added under the announcement categories.
    /// </summary>
    public interface IEscapeAnnouncementCategoriesPageFooter
    {
    }
}
