using GARTEDOR.Mobile.Services;

[assembly: Xamarin.Forms.Dependency(typeof(Logger))]

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Writes the app's log to the device log (logcat).
    /// </summary>
    public class Logger : AbstractLogger
    {
        protected override void NativeDebug(string tag, string message) => Android.Util.Log.Debug(tag, message);

        protected override void NativeError(string tag, string message) => Android.Util.Log.Error(tag, message);
    }
}
