namespace App.Platform.Localization
{
    /// <summary>
    /// Localization for Rate Me dialog
    /// </summary>
    public class RateMeLocalization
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
        /// Yes button
        /// </summary>
        public string YesButton { get; set; }

        /// <summary>
        /// Later button
        /// </summary>
        public string LaterButton { get; set; }

        /// <summary>
        /// No button
        /// </summary>
        public string NoButton { get; set; }
    }
}
