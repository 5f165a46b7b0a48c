namespace App.Platform.Services.AppLinkService
{
    /// <summary>
    /// Opens the page an app link or push notification points to.
    /// </summary>
    public interface IAppLinkService
    {
        void OpenLink(AppLinkData data);

        /// <summary>
        /// Opens the link received last, once the member may see it.
        /// </summary>
        void OpenLastLink();
    }
}
