using System.Threading.Tasks;

namespace App.Platform.Services.PreferenceService
{
    /// <summary>
    /// Reads and writes values kept in the device's secure storage.
    /// </summary>
    public interface ISecureStorageService
    {
        Task<string> GetSecure(string key);

        Task SaveSecure(string key, string value);
    }
}
