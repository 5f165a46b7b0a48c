namespace App.Platform.Models.Settings
{
    /// <summary>
    /// Remember me storage model
    /// </summary>
    public class RememberMe
    {
        /// <summary>
        /// User platform token
        /// </summary>
        public string BrasaliaToken { get; set; }

        /// <summary>
        /// User external token
        /// </summary>
        public string ExternalToken { get; set; }

        /// <summary>
        /// User login
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// User password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// IDP token
        /// </summary>
        public string Identifier { get; set; }
    }
}
