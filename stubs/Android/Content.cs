// Stands in for Android.Content, Android.Content.Res and Android.Util of Mono.Android: contexts, intents, the system services the app asks
// for, its managed configuration (MDM), the screen metrics and the device log.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Environment = System.Environment;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string RestrictionsService = "restrictions";
        public const string PrintService = "print";

        // The device's system services, one of each per device.
        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>
        {
            [NotificationService] = new NotificationManager(),
            [RestrictionsService] = new RestrictionsManager(),
            [PrintService] = new Android.Print.PrintManager(),
        };

        public Java.Lang.Object GetSystemService(string name) => services.TryGetValue(name, out var service) ? service : null;

        public virtual PackageManager PackageManager => PackageManager.Device;

        public virtual string PackageName => Application.Package.Name;

        public Context ApplicationContext => Application.Context;

        public Res.Resources Resources => Res.Resources.Device;

        public ContentResolver ContentResolver => ContentResolver.Device;

        // The app's private folders: its data folder and the cache beneath it.
        public Java.IO.File FilesDir => new Java.IO.File(Environment.GetFolderPath(Environment.SpecialFolder.Personal));

        /// <summary>
        /// Here the cache folder sits inside the files folder, whereas on Android the cache and
        /// files folders are siblings in the app's data folder.
        /// </summary>
        public Java.IO.File CacheDir => new Java.IO.File(System.IO.Path.Combine(FilesDir.AbsolutePath, "cache"));

        /// <summary>
        /// The mode is ignored here, whereas recent Android releases throw a SecurityException when
        /// asked for world-readable or world-writable preferences.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        // Starts the activity the intent names; an intent for another app (a browser) opens that app over this one.
        public virtual void StartActivity(Intent intent) => DeviceScreen.Open(intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        NoHistory = 0x40000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        public Intent()
        {
        }

        public Intent(string action, Android.Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; private set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public string Package { get; private set; }
        public string ClassName { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public ICollection<string> Categories { get; } = new List<string>();
        public IDictionary<string, string> Extras { get; } = new Dictionary<string, string>();

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetClassName(string packageName, string className)
        {
            Package = packageName;
            ClassName = className;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }
    }

    public class RestrictionsManager : Java.Lang.Object
    {
        // The managed configuration an MDM has pushed for the app; null when the device is not managed.
        public Bundle ApplicationRestrictions { get; set; }
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// This stub has no members, unlike Android's Configuration, which carries the locale,
    /// orientation, screen size and night mode.
    /// </summary>
    public class Configuration : Java.Lang.Object
    {
    }

    public class Resources : Java.Lang.Object
    {
        internal static Resources Device { get; } = new Resources();

        /// <summary>
        /// These values stay fixed unless set, whereas Android reports the device's own display and
        /// swaps width and height on rotation.
        /// </summary>
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Util
{
    // Logcat, the device's log: written to standard error as "D/tag: message".
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write('D', tag, msg);

        public static int Error(string tag, string msg) => Write('E', tag, msg);

        static int Write(char priority, string tag, string msg)
        {
            var line = $"{priority}/{tag}: {msg}";
            System.Console.Error.WriteLine(line);
            return line.Length;
        }
    }

    // The device's screen: 1080 x 2340 pixels at 440 dpi.
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2340;
        public float Density { get; set; } = 2.75f;
    }
}
