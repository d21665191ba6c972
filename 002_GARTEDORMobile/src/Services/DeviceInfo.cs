/*
 * Reports the device's screen size in density-independent units, its identity, OS release, cameras
 * and whether it is an emulator. Each property is read from Android again on every access, with
 * nothing cached.
 */
using Android.Content.PM;
using Android.OS;
using GARTEDOR.Mobile.Services;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(DeviceInfo))]

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// The phone the app runs on. Screen sizes are in density-independent pixels.
    /// </summary>
    public class DeviceInfo : IDeviceInfo
    {
        public static void Initialize() => Xamarin.Forms.DependencyService.Register<IDeviceInfo, DeviceInfo>();

        /// <summary>
        /// Physical pixels divided by the density factor, with the cast dropping any fraction; for
        /// example, 2340 px at density 3.0 gives 780.
        /// </summary>
        public int ScreenHeight => (int)(Application.Context.Resources.DisplayMetrics.HeightPixels / Application.Context.Resources.DisplayMetrics.Density);

        /// <summary>
        /// Same computation as ScreenHeight; for example, 1081 px at density 2.0 gives 540.
        /// </summary>
        public int ScreenWidth => (int)(Application.Context.Resources.DisplayMetrics.WidthPixels / Application.Context.Resources.DisplayMetrics.Density);

        public string DeviceId => Android.Provider.Settings.Secure.GetString(Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);

        public string Manufacturer => Build.Manufacturer;

        public string Model => Build.Model;

        public string OperatingSystem => Build.VERSION.Release;

        public bool IsFrontCameraAvailable => Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureCameraFront);

        /// <summary>
        /// FeatureCamera is Android's feature for the rear-facing camera; the front one is checked
        /// separately above.
        /// </summary>
        public bool IsRearCameraAvailable => Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureCamera);

        /// <summary>
        /// Emulator images carry "generic" or "emulator" in their build fingerprint.
        /// </summary>
        public bool IsSimulator => Build.Fingerprint.Contains("generic") || Build.Fingerprint.Contains("emulator");
    }
}
