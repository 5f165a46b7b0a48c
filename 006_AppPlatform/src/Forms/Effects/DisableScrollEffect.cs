using Xamarin.Forms;

namespace App.Platform.Forms.Effects
{
    /// <summary>
    /// Stops the platform list from scrolling.
    /// </summary>
    public class DisableScrollEffect : RoutingEffect
    {
        public DisableScrollEffect() : base("App.Platform.DisableScrollEffect")
        {
        }
    }
}
