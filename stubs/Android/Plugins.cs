// Stands in for the Android entry points of the plug-ins the head starts: Rg.Plugins.Popup, NControl, FFImageLoading, SVG, ZXing.Net.Mobile,
// CarouselView, Plugin.Badge, Plugin.CurrentActivity, KeyboardVisibilityEvent, Android-Image-Cropper and Xamarin.Essentials' Platform.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        // The context popups are shown in.
        public static Context Context { get; private set; }

        public static void Init(Context context) => Context = context;
    }
}

namespace NControl.Droid
{
    public class NControlViewRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static bool? FastRenderer { get; private set; }

        public static void Init(bool? enableFastRenderer) => FastRenderer = enableFastRenderer ?? false;
    }
}

namespace SVG.Forms.Plugin.Droid
{
    public class SvgImageRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}

namespace CarouselView.FormsPlugin.Droid
{
    public class CarouselViewRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        // ZXing asks for the camera through Xamarin.Essentials, so the answer goes there.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) =>
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        static readonly Dictionary<string, Permission> grantResults = new Dictionary<string, Permission>();

        public static Activity CurrentActivity { get; private set; }

        // The user's answers to the app's permission requests, by permission.
        public static IReadOnlyDictionary<string, Permission> GrantResults
        {
            get { lock (grantResults) return new Dictionary<string, Permission>(grantResults); }
        }

        // Essentials learns here which device and app it runs in.
        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
            AppInfo.PackageName = activity.PackageName;
            AppInfo.VersionString = global::Android.App.Application.Package.VersionName;
            DeviceInfo.Platform = DevicePlatform.Android;
            DeviceInfo.Version = new System.Version(Build.VERSION.Release + ".0");
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            lock (Platform.grantResults)
            {
                for (var i = 0; i < permissions.Length; i++)
                {
                    Platform.grantResults[permissions[i]] = grantResults[i];
                }
            }
        }
    }
}

namespace Plugin.Badge
{
    public interface IBadge
    {
        void SetBadge(int badgeNumber, string title = null);
        void ClearBadge();
    }

    public static class CrossBadge
    {
        public static IBadge Current { get; } = new LauncherBadge();

        // The number on the launcher icon.
        class LauncherBadge : IBadge
        {
            public void SetBadge(int badgeNumber, string title = null) => DeviceScreen.Badge = badgeNumber;

            public void ClearBadge() => DeviceScreen.Badge = 0;
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new Tracker();

        // The activity the OS has in front.
        class Tracker : ICurrentActivity
        {
            public Activity Activity => DeviceScreen.Activity;
        }
    }
}

namespace Net.Yslibrary.Android.Keyboardvisibilityevent
{
    public interface IKeyboardVisibilityEventListener
    {
        void OnVisibilityChanged(bool p0);
    }

    public interface IUnregistrar
    {
        void Unregister();
    }

    public static class KeyboardVisibilityEvent
    {
        // The listener hears each show and hide of the soft keyboard until it is unregistered.
        public static IUnregistrar RegisterEventListener(Activity activity, IKeyboardVisibilityEventListener listener) => new Registration(listener);

        class Registration : IUnregistrar
        {
            readonly IKeyboardVisibilityEventListener listener;

            public Registration(IKeyboardVisibilityEventListener listener)
            {
                this.listener = listener;
                DeviceScreen.KeyboardVisibilityChanged += listener.OnVisibilityChanged;
            }

            public void Unregister() => DeviceScreen.KeyboardVisibilityChanged -= listener.OnVisibilityChanged;
        }
    }
}

namespace Com.Theartofdev.Edmodo.Cropper
{
    // Shows a picture with a crop window the user drags (CropRect, in the picture's pixels); it starts 10% in from each edge.
    public class CropImageView : View
    {
        Bitmap image;

        public CropImageView(Context context) : base(context) { }

        public Rect CropRect { get; set; }

        public void SetImageBitmap(Bitmap bitmap)
        {
            image = bitmap;
            CropRect = new Rect(bitmap.Width / 10, bitmap.Height / 10, bitmap.Width - bitmap.Width / 10, bitmap.Height - bitmap.Height / 10);
        }

        // The part in the crop window, resized to reqWidth x reqHeight with ResizeExact (kept as cropped when they are 0).
        public Bitmap GetCroppedImage(int reqWidth, int reqHeight, RequestSizeOptions options)
        {
            var cropped = Bitmap.CreateBitmap(image, CropRect.Left, CropRect.Top, CropRect.Width, CropRect.Height);
            return options == RequestSizeOptions.ResizeExact && reqWidth > 0 && reqHeight > 0 ? Bitmap.CreateScaledBitmap(cropped, reqWidth, reqHeight, true) : cropped;
        }

        public enum RequestSizeOptions { None, Sampling, ResizeInside, ResizeFit, ResizeExact }

        public class CropResult : Java.Lang.Object
        {
            public CropResult(Bitmap bitmap) { Bitmap = bitmap; }

            public Bitmap Bitmap { get; }
        }
    }
}
