/*
 * Gives each installation a lasting identifier: the first call creates a random GUID and saves it
 * in secure storage, and later calls read it back.
 */
using App.Platform.Ioc;
using App.Platform.Services.PreferenceService;
using System;
using System.Threading.Tasks;

namespace App.Platform.Services
{
    [Provides(typeof(IDeviceInfo))]
    public class DeviceInfo : IDeviceInfo
    {
        private readonly ISecureStorageService _secureStorage;

        public DeviceInfo(ISecureStorageService secureStorage)
        {
            _secureStorage = secureStorage;
        }

        public async Task<string> GetUniqueId()
        {
            var deviceId = await _secureStorage.GetSecure(AppPrefs.UNIQUE_DEVICE_ID);
            // An empty stored value is treated as missing, so a new GUID replaces it.
            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = Guid.NewGuid().ToString();
                await _secureStorage.SaveSecure(AppPrefs.UNIQUE_DEVICE_ID, deviceId);
            }

            return deviceId;
        }
    }
}
