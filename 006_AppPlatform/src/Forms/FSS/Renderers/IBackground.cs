namespace App.Platform.Forms.FSS.Renderers
{
    /// <summary>
    /// Marks the ImageProperty that draws backgrounds.
    /// </summary>
    public interface IBackground
    {
    }
}
