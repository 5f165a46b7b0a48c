namespace App.Platform.Localization
{
    /// <summary>
    /// Localization for image picker menu
    /// </summary>
    public class ImagePickerMenuLocalization
    {
        /// <summary>
        /// Pick Image
        /// </summary>
        public string PickImage { get; set; }

        /// <summary>
        /// Take image
        /// </summary>
        public string TakeImage { get; set; }

        /// <summary>
        /// Pick video
        /// </summary>
        public string PickVideo { get; set; }

        /// <summary>
        /// Take video
        /// </summary>
        public string TakeVideo { get; set; }

        /// <summary>
        /// Cancel
        /// </summary>
        public string Cancel { get; set; }

        /// <summary>
        /// Remove
        /// </summary>
        public string Remove { get; set; }

        /// <summary>
        /// Show
        /// </summary>
        public string Show { get; set; }
    }
}
