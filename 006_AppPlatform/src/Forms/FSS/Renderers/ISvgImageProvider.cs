namespace App.Platform.Forms.FSS.Renderers
{
    /// <summary>
    /// The platform's source of native images drawn from SVG.
    /// </summary>
    public interface ISvgImageProvider
    {
    }
}
