// Stands in for the phone's device layer: screen insets, language, font scale and the app's own folder.
using System.Globalization;
using App.Platform.Utils;
using Xamarin.Forms;

namespace Stubs.Platform.Services
{
    /// <summary>A phone with no notch, the machine's language and default font size.</summary>
    public class HeadlessDevice : IDevice, IFileUtils
    {
        public Thickness SafeArea => new Thickness(0);

        public string Language => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        public double FontSizeFactor => 1;

        public bool IsSimulator() => false;

        public string PersonalFolderPath => Xamarin.Essentials.FileSystem.AppDataDirectory;
    }
}
