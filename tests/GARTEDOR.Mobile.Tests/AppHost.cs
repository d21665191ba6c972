using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using GARTEDOR.Mobile.Droid;
using Xamarin.Forms;
using Xunit;
using XApplication = Xamarin.Forms.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GARTEDOR.Mobile.Tests
{
    /// <summary>
    /// Starts the app as Android does: a fresh data folder (HOME), MainActivity created and resumed through Instrumentation.
    /// </summary>
    public sealed class AppHost
    {
        public Instrumentation Instrumentation { get; } = new Instrumentation();
        public Activity Activity { get; private set; }

        public static AppHost Start(string home = null, string uri = null)
        {
            home ??= Directory.CreateTempSubdirectory("gartedor").FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            NewProcess();
            var host = new AppHost();
            var intent = uri == null ? new Intent(Intent.ActionMain) : new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri));
            host.Activity = host.Instrumentation.NewActivity(typeof(MainActivity), intent);
            host.Instrumentation.CallActivityOnCreate(host.Activity, null);
            host.Instrumentation.CallActivityOnResume(host.Activity);
            return host;
        }

        /// <summary>
        /// A new app process has no Forms services yet: drop the instances DependencyService keeps from an earlier start.
        /// </summary>
        static void NewProcess()
        {
            var field = typeof(DependencyService).GetField("DependencyImplementations", BindingFlags.NonPublic | BindingFlags.Static);
            foreach (var data in ((IDictionary)field.GetValue(null)).Values)
            {
                data.GetType().GetProperty("GlobalInstance")?.SetValue(data, null);
            }
        }

        /// <summary>The page on top: the last modal page, else the page the main page shows.</summary>
        public static Page Screen
        {
            get
            {
                var app = XApplication.Current;
                var page = app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage;
                while (page is IPageContainer<Page> container && container.CurrentPage != null)
                {
                    page = container.CurrentPage;
                }
                return page;
            }
        }

        public static T WaitFor<T>(Func<T> probe, int seconds = 20) where T : class
        {
            for (var waited = 0; waited < seconds * 20; waited++)
            {
                var value = probe();
                if (value != null)
                {
                    return value;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("Waited in vain; the screen shows " + Screen?.GetType().Name);
        }

        public static TPage WaitForScreen<TPage>() where TPage : Page => WaitFor(() => Screen as TPage);
    }
}
