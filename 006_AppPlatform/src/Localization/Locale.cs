using Xamarin.Essentials;

namespace App.Platform.Localization
{
    /// <summary>
    /// Represents a locale
    /// </summary>
    public sealed class Locale
    {
        /// <summary>
        /// Gets or sets the code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }
    }
}
