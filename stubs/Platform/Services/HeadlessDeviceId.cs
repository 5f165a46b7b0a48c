// Stands in for the phone's hardware id: one id made on first use and kept in the app's preferences.
using System;
using System.Threading.Tasks;
using App.Platform.Services;
using Xamarin.Essentials;

namespace Stubs.Platform.Services
{
    /// <summary>The device's unique id, stable across starts of the app on this machine.</summary>
    public class HeadlessDeviceId : IDeviceInfo
    {
        const string Key = "headless_device_id";

        public Task<string> GetUniqueId()
        {
            var id = Preferences.Get(Key, (string)null);
            if (id == null)
            {
                id = Guid.NewGuid().ToString("N");
                Preferences.Set(Key, id);
            }
            return Task.FromResult(id);
        }
    }
}
