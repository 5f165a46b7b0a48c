namespace App.Platform.Localization
{
    /// <summary>
    /// Localization for Preview Page
    /// </summary>
    public class PreviewPageLocalization
    {
        /// <summary>
        /// label for downloading
        /// </summary>
        public string Downloading { get; set; }
    }
}
