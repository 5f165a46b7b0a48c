// Stands in for the phone's SVG image renderer: there is no screen to draw on here.
using App.Platform.Forms.FSS.Renderers;

namespace Stubs.Platform.Services
{
    /// <summary>The SVG provider the image properties ask for.</summary>
    public class NoSvgImages : ISvgImageProvider
    {
    }
}
