namespace App.Platform.Localization
{
    /// <summary>
    /// Localization for Getting Started Page
    /// </summary>
    public class GettingStartedPageLocalization
    {
        /// <summary>
        /// GettingStartedButtonText
        /// </summary>
        public string GettingStartedButtonText { get; set; }

        /// <summary>
        /// JoinButtonText
        /// </summary>
        public string JoinButtonText { get; set; }

        /// <summary>
        /// Welcome
        /// </summary>
        public string Welcome { get; set; }

        /// <summary>
        /// WelcomeInfo
        /// </summary>
        public string WelcomeInfo { get; set; }
    }
}
