/*
 * Wraps Xamarin.Essentials permission objects in check-only, request-only and check-then-request
 * calls, the last also over an array with one result per permission. Check-then-request prompts
 * only when the current status is not Granted.
 */
using App.Platform.Ioc;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace App.Platform.Services
{
    [Provides(typeof(IPermissionsService))]
    public class PermissionsService : IPermissionsService
    {
        public async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission)
            where T : BasePermission
        {
            PermissionStatus status = await permission.CheckStatusAsync();

            // Denied, Unknown and any other non-Granted status all lead to a request, and the
            // request's status replaces the checked one.
            if (status != PermissionStatus.Granted)
                status = await permission.RequestAsync();

            return status;
        }

        public async Task<Dictionary<BasePermission, PermissionStatus>> CheckAndRequestPermissionsAsync<T>(T[] permissions) 
            where T : BasePermission
        {
            var result = new Dictionary<BasePermission, PermissionStatus>();

            // Each permission is awaited before the next, so prompts come one after another in
            // array order.
            foreach (var p in permissions)
            {
                PermissionStatus status = await CheckAndRequestPermissionAsync(p);
                // A permission key already in the dictionary makes Add throw, after that
                // permission's prompt has run.
                result.Add(p, status);
            }

            return result;
        }

        public async Task<PermissionStatus> CheckPermissionAsync<T>(T permission) 
            where T : BasePermission
        {
            PermissionStatus status = await permission.CheckStatusAsync();

            return status;
        }

        public async Task<PermissionStatus> RequestPermissionAsync<T>(T permission) 
            where T : BasePermission
        {
            PermissionStatus status = await permission.RequestAsync();

            return status;
        }
    }
}
