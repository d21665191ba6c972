using System;
using Firebase.Crashlytics;
using GARTEDOR.Mobile.Services;

[assembly: Xamarin.Forms.Dependency(typeof(CrashlyticsService))]

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Firebase Crashlytics: tags the reports with the user and keys, and reports the .NET
    /// exceptions that end the app, with their managed frames.
    /// </summary>
    public class CrashlyticsService : ICrashlyticsService
    {
        public CrashlyticsService()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => FirebaseCrashlytics.Instance.RecordException(CrashlyticsException.Create((Exception)e.ExceptionObject));
        }

        public void SetUserId(string id) => FirebaseCrashlytics.Instance.SetUserId(id);

        public void SetCustomKey(string key, string value) => FirebaseCrashlytics.Instance.SetCustomKey(key, value);
    }
}
