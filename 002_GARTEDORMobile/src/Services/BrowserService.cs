/*
 * Opens a sign-in URL in a Chrome Custom Tab and chooses which browser package handles it.
 * LaunchSSOBrowser first asks GetPackageNameToUse for a package and shows a short toast if none is
 * found. It then builds a tinted custom tab intent inside Task.Run and launches it from the
 * current activity. SSOToken and SSOErrorMessage are plain settable properties held on the service
 * instance.
 */
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Widget;
using AndroidX.Browser.CustomTabs;
using Plugin.CurrentActivity;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using Uri = System.Uri;

[assembly: Dependency(typeof(GARTEDOR.Mobile.Services.BrowserService))]

namespace GARTEDOR.Mobile.Services
{
    [Android.Runtime.Preserve]
    public class BrowserService : IBrowserService
    {
        public string SSOToken { get; set; }
        public string SSOErrorMessage { get; set; }

        public async Task LaunchSSOBrowser(Uri url)
        {
            // The package is resolved before Task.Run starts, so the lookup has finished before
            // the tab is built.
            var packageForIntent = GetPackageNameToUse(Application.Context);
            if (string.IsNullOrEmpty(packageForIntent))
            {
                Toast.MakeText(Application.Context, "Device default browser cannot open the link", ToastLength.Short).Show();
            }

            await Task.Run(() =>
            {
                var activity = CrossCurrentActivity.Current.Activity;
                var customTabsBuilder = new CustomTabsIntent.Builder();
                customTabsBuilder.SetStartAnimations(activity, Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                customTabsBuilder.SetShowTitle(true);
                customTabsBuilder.SetUrlBarHidingEnabled(true);
                customTabsBuilder.SetToolbarColor(Color.FromHex("#43BBEA").ToAndroid());
                var customTabsIntent = customTabsBuilder.Build();

                // NoHistory keeps the tab out of the back stack once the user leaves it, and
                // ClearTop closes activities above an existing instance in the task.
                customTabsIntent.Intent.SetFlags(ActivityFlags.NoHistory | ActivityFlags.ClearTop);
                // If no package is set, Android itself picks the handler for the URL.
                if (packageForIntent != null)
                {
                    customTabsIntent.Intent.SetPackage(packageForIntent);
                }

                // LaunchUrl takes the Android type, so the System.Uri is turned into a string and
                // parsed again as an Android.Net.Uri.
                customTabsIntent.LaunchUrl(activity, Android.Net.Uri.Parse(url.ToString()));
            });
        }

        /// <summary>
        /// Tries three choices in order: the first http viewer that also exposes a Custom Tabs
        /// service, then the first http viewer of any kind, then the system's default resolution
        /// for the view intent. It returns null if all three find nothing, and the example URL only
        /// serves to ask which apps open http links.
        /// </summary>
        private static string GetPackageNameToUse(Context context)
        {
            var packageManager = context.PackageManager;
            var activityIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://www.example.com"));
            var defaultViewHandlerInfoList = packageManager.QueryIntentActivities(activityIntent, 0);
            var packagesSupportingCustomTabsList = defaultViewHandlerInfoList
                .Where(info =>
                    packageManager.ResolveService(
                        new Intent().SetAction(CustomTabsService.ActionCustomTabsService).SetPackage(info.ActivityInfo.PackageName),
                        PackageInfoFlags.MatchAll) != null
                ).Select(info => info.ActivityInfo.PackageName).ToList();

            var packageNameToUse = packagesSupportingCustomTabsList.FirstOrDefault();
            if (packageNameToUse == null)
            {
                packageNameToUse = defaultViewHandlerInfoList.FirstOrDefault()?.ActivityInfo.PackageName;
                if (packageNameToUse == null)
                {
                    var resolveActivity = packageManager.ResolveActivity(activityIntent, PackageInfoFlags.MatchDefaultOnly);
                    if (resolveActivity == null)
                    {
                        return null;
                    }
                    packageNameToUse = resolveActivity.ActivityInfo.PackageName;
                }
            }

            return packageNameToUse;
        }
    }
}
