// Stand-in for Xamarin.Essentials (its netstandard build throws here): runtime permissions. This machine asks
// no one, so every permission is granted.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Granted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class Media : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }
    }
}
