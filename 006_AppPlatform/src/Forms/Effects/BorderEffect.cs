using Xamarin.Forms;

namespace App.Platform.Forms.Effects
{
    /// <summary>
    /// Rounded border and optional shadow drawn by the platform.
    /// </summary>
    public class BorderEffect : RoutingEffect
    {
        public float BorderRadius { get; set; }

        public float BorderWidth { get; set; }

        public Color BorderColor { get; set; }

        public bool HasShadow { get; set; }

        public BorderEffect() : base("App.Platform.BorderEffect")
        {
        }
    }
}
