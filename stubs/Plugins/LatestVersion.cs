// Stand-in for Plugin.LatestVersion (Xam.Plugin.LatestVersion): the app store, whose latest version the host can set (the installed one
// unless set).
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Plugin.LatestVersion
{
    public class LatestVersionImplementation
    {
        string latestVersion;

        /// <summary>How many times the app's store page was opened.</summary>
        public int StoreOpenedCount { get; private set; }

        /// <summary>The version the store lists as the app's latest.</summary>
        public string LatestVersion
        {
            get => latestVersion ?? AppInfo.VersionString;
            set => latestVersion = value;
        }

        public Task<bool> IsUsingLatestVersion() => Task.FromResult(new Version(AppInfo.VersionString) >= new Version(LatestVersion));

        public Task OpenAppInStore()
        {
            StoreOpenedCount++;
            return Task.CompletedTask;
        }
    }

    public static class CrossLatestVersion
    {
        public static LatestVersionImplementation Current { get; } = new LatestVersionImplementation();
    }
}
