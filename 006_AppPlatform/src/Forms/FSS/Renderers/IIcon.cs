namespace App.Platform.Forms.FSS.Renderers
{
    /// <summary>
    /// Marks the ImageProperty that draws icons.
    /// </summary>
    public interface IIcon
    {
    }
}
