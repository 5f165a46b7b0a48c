namespace App.Platform.Localization
{
    /// <summary>
    /// Localization for Alert
    /// </summary>
    public class AlertLocalization
    {
        /// <summary>
        /// Title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Confirm button
        /// </summary>
        public string ConfirmButton { get; set; }

        /// <summary>
        /// Cancel button
        /// </summary>
        public string CancelButton { get; set; }
    }
}
