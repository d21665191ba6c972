// Stand-in for Xamarin.Essentials DeviceInfo and AppInfo: the device and the installed app, as the platform's Init reports them.
using System;

namespace Xamarin.Essentials
{
    public enum DevicePlatform
    {
        Unknown,
        Android,
        iOS
    }

    public static class DeviceInfo
    {
        /// <summary>Set by the platform's Init; Unknown before it, as off a device.</summary>
        public static DevicePlatform Platform { get; set; }

        /// <summary>The OS version, set by the platform's Init.</summary>
        public static Version Version { get; set; }
    }

    public static class AppInfo
    {
        /// <summary>The installed app's package name, set by the platform's Init.</summary>
        public static string PackageName { get; set; }

        /// <summary>The installed app's version, set by the platform's Init.</summary>
        public static string VersionString { get; set; }

        /// <summary>How many times the app's page in the system settings was opened.</summary>
        public static int SettingsUIShownCount { get; private set; }

        public static void ShowSettingsUI() => SettingsUIShownCount++;
    }
}
