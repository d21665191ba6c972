// Stands in for Android.Content.PM of Mono.Android: the device's package manager (this app, from its AndroidManifest.xml, and the other apps installed) and the manifest enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, UserPortrait = 12 }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
    }

    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 0x10000,
        MatchAll = 0x20000,
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string Name { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    // An app installed on the device: the activities it declares for web links, and whether it offers a service for the action given.
    public class InstalledApp
    {
        public InstalledApp(string packageName, bool opensWebLinks, params string[] serviceActions)
        {
            PackageName = packageName;
            OpensWebLinks = opensWebLinks;
            ServiceActions = serviceActions;
        }

        public string PackageName { get; }
        public bool OpensWebLinks { get; }
        public string[] ServiceActions { get; }
    }

    // This app as its AndroidManifest.xml declares it (embedded in the app's assembly as "AndroidManifest.xml"), with its resources.
    public class AppPackage
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        public AppPackage(Assembly assembly)
        {
            using var stream = assembly.GetManifestResourceStream("AndroidManifest.xml")
                ?? throw new FileNotFoundException("AndroidManifest.xml is not embedded in " + assembly.GetName().Name);
            var manifest = XDocument.Load(stream).Root;
            Name = (string)manifest.Attribute("package");
            VersionName = (string)manifest.Attribute(android + "versionName");
            Resources = assembly.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            LauncherActivity = manifest.Descendants("activity")
                .FirstOrDefault(a => a.Descendants("category").Any(c => (string)c.Attribute(android + "name") == Intent.CategoryLauncher))
                ?.Attribute(android + "name")?.Value;
        }

        public string Name { get; }
        public string VersionName { get; }
        public string LauncherActivity { get; }
        // The app's resource ids (Resource.designer.cs): Layout, Id, Drawable.
        public Type Resources { get; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";
        public const string FeatureCameraFront = "android.hardware.camera.front";

        internal static PackageManager Device { get; } = new PackageManager();

        // The hardware the device has: a back and a front camera.
        public ISet<string> SystemFeatures { get; } = new HashSet<string> { FeatureCamera, FeatureCameraFront };

        public bool HasSystemFeature(string name) => SystemFeatures.Contains(name);

        // The other apps on the device: a browser that also binds the Custom Tabs service.
        public IList<InstalledApp> InstalledApps { get; } = new List<InstalledApp>
        {
            new InstalledApp("com.android.chrome", true, "android.support.customtabs.action.CustomTabsService"),
        };

        static bool IsWebLink(Intent intent) => intent.Action == Intent.ActionView && (intent.Data?.Scheme == "http" || intent.Data?.Scheme == "https");

        static ResolveInfo Info(string packageName) => new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = packageName } };

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) =>
            InstalledApps.Where(app => IsWebLink(intent) && app.OpensWebLinks && (intent.Package == null || intent.Package == app.PackageName))
                .Select(app => Info(app.PackageName)).ToList();

        public ResolveInfo ResolveService(Intent intent, PackageInfoFlags flags) =>
            InstalledApps.Where(app => app.ServiceActions.Contains(intent.Action) && (intent.Package == null || intent.Package == app.PackageName))
                .Select(app => Info(app.PackageName)).FirstOrDefault();

        // The default handler: the first app that opens the intent.
        public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) => QueryIntentActivities(intent, flags).FirstOrDefault();

        public Intent GetLaunchIntentForPackage(string packageName)
        {
            var app = Android.App.Application.Package;
            if (packageName != app?.Name || app.LauncherActivity == null)
            {
                return null;
            }
            var intent = new Intent(Intent.ActionMain).SetClassName(packageName, app.LauncherActivity);
            intent.Categories.Add(Intent.CategoryLauncher);
            return intent;
        }
    }
}
