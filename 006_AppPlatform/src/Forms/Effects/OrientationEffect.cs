using Xamarin.Forms;

namespace App.Platform.Forms.Effects
{
    /// <summary>
    /// Lets the page follow the device's rotation.
    /// </summary>
    public class OrientationEffect : RoutingEffect
    {
        public OrientationEffect() : base("App.Platform.OrientationEffect")
        {
        }
    }
}
