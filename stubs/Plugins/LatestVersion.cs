// Stand-in for Plugin.LatestVersion (Xam.Plugin.LatestVersion): the app store, whose latest version is the installed one.
using System.Threading.Tasks;

namespace Plugin.LatestVersion
{
    public class LatestVersionImplementation
    {
        /// <summary>How many times the app's store page was opened.</summary>
        public int StoreOpenedCount { get; private set; }

        /// <summary>The store lists the installed version as its latest.</summary>
        public Task<bool> IsUsingLatestVersion() => Task.FromResult(true);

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
