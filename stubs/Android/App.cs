// Stands in for Android.App of Mono.Android: the app's process and activities as the OS runs them (driven through Instrumentation), its services, notifications and dialogs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string[] DataSchemes { get; set; }
        public string[] DataHosts { get; set; }
        public bool AutoVerify { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    // The app's process: its context, and the package it was installed from.
    public class Application : Content.Context
    {
        public static Content.Context Context { get; private set; }

        public static AppPackage Package { get; private set; }

        // The OS starts the process the first time one of the app's components runs; the app's data folder (Personal) is there from its install,
        // and the runtime takes the app's culture from the device's locale.
        internal static void Start(System.Reflection.Assembly app)
        {
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            var culture = new CultureInfo(Java.Util.Locale.Default.ToLanguageTag());
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
            if (Context == null)
            {
                Package = new AppPackage(app);
                Context = new Application();
            }
        }
    }

    public class Service : Content.Context
    {
        public Service()
        {
            Application.Start(GetType().Assembly);
        }
    }

    public class Activity : Content.Context
    {
        public Intent Intent { get; set; }

        public Application Application => (Application)Android.App.Application.Context;

        public ScreenOrientation RequestedOrientation { get; set; }

        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        public IWindowManager WindowManager => DeviceScreen.WindowManager;

        public bool IsFinishing { get; private set; }

        /// <summary>
        /// This stub only sets the flag: no OnPause or OnDestroy follows, as they would on Android.
        /// </summary>
        public void Finish() => IsFinishing = true;

        // The device's back button; by default the activity finishes.
        public virtual void OnBackPressed() => Finish();

        protected internal virtual void OnCreate(Bundle savedInstanceState) => DeviceScreen.Activity = this;

        protected internal virtual void OnResume() => DeviceScreen.Activity = this;

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnNewIntent(Intent intent)
        {
        }

        protected internal virtual void OnDestroy()
        {
            if (DeviceScreen.Activity == this)
            {
                DeviceScreen.Activity = null;
            }
        }

        public virtual void OnConfigurationChanged(Content.Res.Configuration newConfig)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }

    // How the OS, and so the host, drives an activity through its lifecycle.
    public class Instrumentation
    {
        public Activity NewActivity(Type activityClass, Intent intent)
        {
            Application.Start(activityClass.Assembly);
            var activity = (Activity)Activator.CreateInstance(activityClass);
            activity.Intent = intent;
            return activity;
        }

        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.OnCreate(icicle);

        public void CallActivityOnResume(Activity activity) => activity.OnResume();

        public void CallActivityOnNewIntent(Activity activity, Intent intent) => activity.OnNewIntent(intent);

        public void CallActivityOnPause(Activity activity) => activity.OnPause();
    }

    public enum NotificationImportance { Default = 3 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }
        public int SmallIcon { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public string BigText { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
    }

    // The status bar: the app's notification channels and the notifications it shows, by id.
    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        readonly SortedDictionary<int, Notification> active = new SortedDictionary<int, Notification>();

        public IReadOnlyCollection<NotificationChannel> NotificationChannels
        {
            get { lock (active) return channels.Values.ToList(); }
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (active) channels[channel.Id] = channel;
        }

        /// <summary>
        /// This stub returns the Notification objects themselves, whereas Android returns
        /// StatusBarNotification records.
        /// </summary>
        public Notification[] GetActiveNotifications()
        {
            lock (active) return active.Values.ToArray();
        }

        /// <summary>
        /// This stub keeps the notification even when its channel was never created, whereas
        /// Android 8 and later does not show a notification posted to a missing channel.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (active) active[id] = notification;
        }

        public void CancelAll()
        {
            lock (active) active.Clear();
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        Immutable = 0x4000000,
    }

    // An intent the OS sends on the app's behalf later, as when the user taps a notification. The OS keeps one per request code, flags
    // and intent (its extras aside): asking again for the same one hands back the one it holds, with that one's extras.
    public class PendingIntent : Java.Lang.Object
    {
        static readonly List<(int RequestCode, PendingIntent Held)> held = new List<(int RequestCode, PendingIntent Held)>();

        PendingIntent(Intent intent, PendingIntentFlags flags)
        {
            Intent = intent;
            Flags = flags;
        }

        public Intent Intent { get; }
        public PendingIntentFlags Flags { get; }

        public static PendingIntent GetActivity(Content.Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (held)
            {
                var same = held.FirstOrDefault(p => p.RequestCode == requestCode && p.Held.Flags == flags && p.Held.Intent.Action == intent.Action && p.Held.Intent.Data?.ToString() == intent.Data?.ToString()
                    && p.Held.Intent.Type == intent.Type && p.Held.Intent.Package == intent.Package && p.Held.Intent.ClassName == intent.ClassName
                    && p.Held.Intent.Categories.SequenceEqual(intent.Categories)).Held;
                if (same == null)
                {
                    held.Add((requestCode, same = new PendingIntent(intent, flags)));
                }
                return same;
            }
        }
    }
}
