using System.Threading.Tasks;

namespace App.Platform.Media
{
    /// <summary>
    /// Rotates a photo so that it stands upright without its orientation tag.
    /// </summary>
    public interface INormalizeImageOrientation
    {
        /// <summary>
        /// Returns the path of the upright image.
        /// </summary>
        Task<string> NormalizeImage(string path);
    }
}
