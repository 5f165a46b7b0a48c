/*
 * Holds one string value each for Android and iOS, filled from configuration.
 */
namespace App.Platform.Services{
    public class OnPlatform
    {
        public string Android { get; set; }

        public string IOS { get; set; }
    }
}
