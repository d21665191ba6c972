/*
 * Uses the LatestVersion plugin to check whether the installed app is the newest store release,
 * and to open its store page.
 */
using System;
using System.Threading.Tasks;
using GARTEDOR.Mobile;
using Plugin.LatestVersion;

namespace GARTEDOR.Mobile.Services {
    public class AppVersionService : IAppVersionService {
        public async Task<bool> IsLatest() {
            return await CrossLatestVersion.Current.IsUsingLatestVersion();
        }

        public async Task OpenStore() {
            await CrossLatestVersion.Current.OpenAppInStore();
        }
    }
}
