using System.Collections.Generic;
using System.Threading.Tasks;
using static Xamarin.Essentials.Permissions;

namespace App.Platform.Services
{
    /// <summary>
    /// Checks and asks for the device permissions a feature needs.
    /// </summary>
    public interface IPermissionsService
    {
        Task<Dictionary<BasePermission, Xamarin.Essentials.PermissionStatus>> CheckAndRequestPermissionsAsync<T>(params T[] permissions)
            where T : BasePermission;
    }
}
