namespace App.Platform.Localization
{
    /// <summary>
    /// Localization for Settings Change Password Page
    /// </summary>
    public class SettingsChangePasswordPageLocalization
    {
        /// <summary>
        /// Title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Current Password Label
        /// </summary>
        public string CurrentPasswordLabel { get; set; }
        
        /// <summary>
        /// Current Password Placeholder
        /// </summary>
        public string CurrentPasswordPlaceholder { get; set; }
        
        /// <summary>
        /// New Password Label
        /// </summary>
        public string NewPasswordLabel { get; set; }
        
        /// <summary>
        /// New Password Placeholder
        /// </summary>
        public string NewPasswordPlaceholder { get; set; }
        
        /// <summary>
        /// Confirm New Password Label
        /// </summary>
        public string ConfirmNewPasswordLabel { get; set; }
        
        /// <summary>
        /// Confirm New Password Placeholder
        /// </summary>
        public string ConfirmNewPasswordPlaceholder { get; set; }

        /// <summary>
        /// Save Button Text
        /// </summary>
        public string SaveButtonText { get; set; }
        
        /// <summary>
        /// Success Message
        /// </summary>
        public string SuccessMessage { get; set; }

        /// <summary>
        /// Errors
        /// </summary>
        public ErrorsLocalization Errors { get; set; }
    }
}
