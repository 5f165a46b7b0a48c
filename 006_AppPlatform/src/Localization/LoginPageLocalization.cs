namespace App.Platform.Localization
{
    /// <summary>
    /// Localization for Login Page
    /// </summary>
    public class LoginPageLocalization
    {
        /// <summary>
        /// UsernamePlaceholder
        /// </summary>
        public string UsernamePlaceholder { get; set; }

        /// <summary>
        /// PasswordPlaceholder
        /// </summary>
        public string PasswordPlaceholder { get; set; }

        /// <summary>
        /// LoginButtonText
        /// </summary>
        public string LoginButtonText { get; set; }

        /// <summary>
        /// ForgotPasswordButtonText
        /// </summary>
        public string ForgotPasswordButtonText { get; set; }

        /// <summary>
        /// JoinButtonText
        /// </summary>
        public string JoinButtonText { get; set; }

        /// <summary>
        /// PleaseEnterYourDetailsAndSignin
        /// </summary>
        public string PleaseEnterYourDetailsAndSignin { get; set; }

        /// <summary>
        /// InvalidLogin
        /// </summary>
        public AlertLocalization InvalidLoginAlert { get; set; }

        /// <summary>
        /// SuccessfullPasswordReset
        /// </summary>
        public AlertLocalization SuccessfullPasswordResetAlert { get; set; }

        /// <summary>
        /// FailedForPasswordReset
        /// </summary>
        public AlertLocalization FailedForPasswordResetAlert { get; set; }

        /// <summary>
        /// NoEmailForPasswordReset
        /// </summary>
        public AlertLocalization NoEmailForPasswordResetAlert { get; set; }
    }
}
