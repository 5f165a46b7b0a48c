namespace App.Platform
{
    /// <summary>
    /// Handles a URL the app is asked to open.
    /// </summary>
    public interface IOpenUrlHandler
    {
        /// <summary>
        /// True when the URL was handled.
        /// </summary>
        bool HandleUrl(string url);
    }
}
