using System.Threading.Tasks;

namespace App.Platform.Services
{
    /// <summary>
    /// Identifies this installation.
    /// </summary>
    public interface IDeviceInfo
    {
        Task<string> GetUniqueId();
    }
}
