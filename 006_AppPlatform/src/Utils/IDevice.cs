using Xamarin.Forms;

namespace App.Platform.Utils
{
    /// <summary>
    /// Facts about the device the app runs on.
    /// </summary>
    public interface IDevice
    {
        Thickness SafeArea { get; }

        string Language { get; }

        double FontSizeFactor { get; }

        bool IsSimulator();
    }
}
