// Stands in for Xamarin.Forms.Platform.Android's start (Forms.Init) and its platform services: a headless platform on which calls for the
// main thread run at once (there is no UI loop), timers run on the thread pool, text is measured without drawing, and the renderers, cells
// and dependencies that the loaded assemblies export are registered.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized)
            {
                return;
            }
            var metrics = activity.Resources.DisplayMetrics;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo(metrics);
            Device.SetIdiom(Math.Min(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute) });
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// This is always false here, and the action runs at once on the caller's thread, whereas
        /// Xamarin.Forms on Android compares the current looper with the main looper and hands
        /// actions to a handler on the main looper.
        /// </summary>
        public bool IsInvokeRequired => false;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This is always Light here, whereas Forms on Android reads the night-mode bits of the
        /// current configuration's UI mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => action();

        public Ticker CreateTicker() => new TimerTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        // Android's text sizes, in scaled pixels.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 14;
                case NamedSize.Large: return 18;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        // The device names no colours.
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        public void OpenUriAction(Uri uri) => global::Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.OriginalString)));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            // Like a handler on the main looper: the next tick is posted only once this one has run.
            timer = new Timer(_ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            });
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => DeviceScreen.Activity?.Finish();

        // Nothing draws here: a text is measured at half its font size a character and 1.2 font sizes a line, wrapped to the width given.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var (text, fontSize) = view switch
            {
                Label label => (label.Text ?? label.FormattedText?.ToString(), label.FontSize),
                Button button => (button.Text, button.FontSize),
                Entry entry => (string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text, entry.FontSize),
                Editor editor => (editor.Text, editor.FontSize),
                _ => (null, 0d),
            };
            var length = (text?.Length ?? 0) * fontSize / 2;
            var width = Math.Min(length, widthConstraint);
            var lines = width > 0 ? Math.Ceiling(length / width) : text == null ? 0 : 1;
            return new SizeRequest(new Size(width, Math.Min(lines * fontSize * 1.2, heightConstraint)));
        }

        class TimerTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => SendSignals(16), null, 16, 16);

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        // The app's private files, in its data folder.
        class AppStorage : IIsolatedStorageFile
        {
            static string Path(string path) => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Path(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Path(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Path(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Path(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Path(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Path(path), mode, access, share));
        }
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        readonly global::Android.Util.DisplayMetrics metrics;

        public AndroidDeviceInfo(global::Android.Util.DisplayMetrics metrics)
        {
            this.metrics = metrics;
            // The orientation is set once here from the metrics, whereas Forms on Android updates
            // it when the device rotates and its configuration changes.
            CurrentOrientation = metrics.HeightPixels >= metrics.WidthPixels ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
        }

        public override Size PixelScreenSize => new Size(metrics.WidthPixels, metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);

        public override double ScalingFactor => metrics.Density;
    }

    // The platform's text styles (Device.Styles), sized as Android's text appearances.
    class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            foreach (var (key, size) in new[]
            {
                (Device.Styles.TitleStyleKey, NamedSize.Title), (Device.Styles.SubtitleStyleKey, NamedSize.Subtitle), (Device.Styles.BodyStyleKey, NamedSize.Body),
                (Device.Styles.CaptionStyleKey, NamedSize.Caption), (Device.Styles.ListItemTextStyleKey, NamedSize.Medium), (Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small),
            })
            {
                resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) } } };
            }
            return resources;
        }
    }
}
