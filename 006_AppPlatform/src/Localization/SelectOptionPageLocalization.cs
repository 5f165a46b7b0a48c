namespace App.Platform.Localization
{
    /// <summary>
    /// Localization for select option page
    /// </summary>
    public class SelectOptionPageLocalization
    {
        /// <summary>
        /// Title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Done
        /// </summary>
        public string Done { get; set; }

        /// <summary>
        /// Cancel
        /// </summary>
        public string Cancel { get; set; }
    }
}
