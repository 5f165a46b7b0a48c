namespace App.Platform.Localization
{
    /// <summary>
    /// Localization for Stopwatch Settings Page
    /// </summary>
    public class StopwatchSettingsPageLocalization
    {
        /// <summary>
        /// Title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Caption
        /// </summary>
        public string Caption { get; set; }
    }
}
