using Newtonsoft.Json;

namespace App.Platform.Localization
{
    /// <summary>
    /// Localization for Commitment Page
    /// </summary>
    public class CommitmentPageLocalization
    {
        /// <summary>
        /// Text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Text that was programmed to show to user
        /// </summary>
        [JsonIgnore]
        public string DisplayedText
        {
            get
            {
                // A null Text yields null rather than letting string.Format throw.
                if (Text == null)
                {
                    return null;
                }

                // {0} in Text is replaced with CompanyName. A null CompanyName becomes an empty
                // string, so "Welcome to {0}" gives "Welcome to ". A placeholder index above 0
                // throws FormatException.
                return string.Format(Text, CompanyName);
            }
        }

        /// <summary>
        /// CompanyName for DisplayedText
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// Accept Button
        /// </summary>
        public string AcceptButtonText { get; set; }

        /// <summary>
        /// Decline button
        /// </summary>
        public string DeclineButtonText { get; set; }

        /// <summary>
        /// Next button
        /// </summary>
        public string Next { get; set; }

        /// <summary>
        /// Welcome text
        /// </summary>
        public string Welcome { get; set; }

        /// <summary>
        /// See Access text
        /// </summary>
        public string SeeAccessPin { get; set; }

        /// <summary>
        /// Error text
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// UnknownError text
        /// </summary>
        public string UnknownError { get; set; }

        /// <summary>
        /// Ok text
        /// </summary>
        public string Ok { get; set; }

        /// <summary>
        /// Change Pin text
        /// </summary>
        public string Change { get; set; }

        /// <summary>
        /// Please Change Password
        /// </summary>
        public string PleaseChangePasswrod { get; set; }

        /// <summary>
        /// Welcome to your %app%
        /// %app% will be replaced in app
        /// </summary>
        public string WelcomeToYourAppPattern { get; set; }

        /// <summary>
        /// AppName
        /// <see cref="WelcomeToYourAppPattern"/>
        /// </summary>
        public string AppName { get; set; }
    }
}
