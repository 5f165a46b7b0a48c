namespace Member.Base.Pages.Content
{
    /// <summary>
    /// A view an app registers to be added under the content providers list.
    /// </summary>
    public interface IEscapeContentProvidersPageFooter
    {
    }
}
