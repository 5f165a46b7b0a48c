// Stands in for the phone's camera-photo rotation: files picked here need none.
using System.Threading.Tasks;
using App.Platform.Media;

namespace Stubs.Platform.Services
{
    /// <summary>Returns the picked image's path as it is.</summary>
    public class KeepImageOrientation : INormalizeImageOrientation
    {
        public Task<string> NormalizeImage(string path) => Task.FromResult(path);
    }
}
