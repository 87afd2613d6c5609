// Stand-in for Plugin.Permissions: runtime permissions as this phone's user answers them. A permission
// is granted once asked for (the phone records it in Granted); before that its status is Denied. A
// rationale is due, as on Android, only for a permission asked for before and not granted.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Contacts
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);

        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation : IPermissions
    {
        readonly HashSet<Permission> _asked = new HashSet<Permission>();

        /// <summary>What the phone's user has granted the app.</summary>
        public ISet<Permission> Granted { get; } = new HashSet<Permission>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Status(permission));

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            foreach (var permission in permissions)
            {
                _asked.Add(permission);
                Granted.Add(permission);
            }
            return Task.FromResult(permissions.Distinct().ToDictionary(p => p, Status));
        }

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) =>
            Task.FromResult(_asked.Contains(permission) && !Granted.Contains(permission));

        PermissionStatus Status(Permission permission) => Granted.Contains(permission) ? PermissionStatus.Granted : PermissionStatus.Denied;
    }
}
