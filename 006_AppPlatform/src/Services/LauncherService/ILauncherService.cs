using System.Threading.Tasks;

namespace App.Platform.Services.LauncherService
{
    /// <summary>
    /// Opens URLs in the apps the device has for them.
    /// </summary>
    public interface ILauncherService
    {
        Task<bool> TryOpenAsync(string uri);
    }
}
