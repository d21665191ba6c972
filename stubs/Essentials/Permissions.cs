// Stand-in for Xamarin.Essentials Permissions: the device's answer per permission (granted unless the host refuses it).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    public static class Permissions
    {
        static readonly ConcurrentDictionary<Type, PermissionStatus> statuses = new ConcurrentDictionary<Type, PermissionStatus>();

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission =>
            Task.FromResult(statuses.GetValueOrDefault(typeof(TPermission), PermissionStatus.Granted));

        /// <summary>The user's answer to the request is the status the device holds for the permission.</summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission =>
            CheckStatusAsync<TPermission>();

        /// <summary>Host hook: what the user has granted or refused for this permission.</summary>
        public static void SetStatus<TPermission>(PermissionStatus status) where TPermission : BasePermission =>
            statuses[typeof(TPermission)] = status;

        public abstract class BasePermission
        {
        }

        public class CalendarRead : BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class Photos : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }
    }
}
