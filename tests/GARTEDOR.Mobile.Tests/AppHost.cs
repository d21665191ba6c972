using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Droid;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views;
using Microsoft.AspNetCore.Builder;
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
        /// A new app process has no Forms services yet: drop the instances DependencyService keeps from an earlier start,
        /// the message subscribers of the earlier start's objects, and its static REST clients.
        /// </summary>
        static void NewProcess()
        {
            ((IDictionary)typeof(MessagingCenter).GetField("_subscriptions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MessagingCenter.Instance)).Clear();
            var field = typeof(DependencyService).GetField("DependencyImplementations", BindingFlags.NonPublic | BindingFlags.Static);
            foreach (var data in ((IDictionary)field.GetValue(null)).Values)
            {
                data?.GetType().GetProperty("GlobalInstance")?.SetValue(data, null);
            }
            foreach (var api in typeof(RestClientProdService).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => typeof(IKDSApi).IsAssignableFrom(f.FieldType)))
            {
                api.SetValue(null, null);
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

        /// <summary>The element and all it holds, as the screen shows them.</summary>
        public static IEnumerable<Element> Elements(Element root) =>
            new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(Elements));

        public static TPage WaitForScreen<TPage>() where TPage : Page => WaitFor(() => Screen as TPage);

        public static void WaitUntil(Func<bool> condition, int seconds = 20) => WaitFor(() => condition() ? "" : null, seconds);

        /// <summary>The view model of the page on screen once it is a TPage, as its bindings see it.</summary>
        public static TViewModel ViewModelOf<TPage, TViewModel>() where TPage : Page where TViewModel : class =>
            WaitFor(() => (Screen as TPage)?.BindingContext as TViewModel);

        /// <summary>Waits for a device dialog with the text as its message or title and taps its button.</summary>
        public static void TapDialog(string text, DialogButtonType button = DialogButtonType.Positive) =>
            WaitFor(() => DeviceScreen.Dialogs.OfType<AlertDialog>().LastOrDefault(d => d.Message == text || d.Title == text)).Tap(button);

        /// <summary>
        /// Types a good PIN twice on PinSetupView, closes the onboarding of the first sync at once, then the maintenance notice
        /// of the back-office server (the demo back end has none) with "do not remind", and waits for the main tabs (Home) with all their tabs built.
        /// </summary>
        public static void SetPinAndSync(string pin)
        {
            var pinSetup = ViewModelOf<PinSetupView, PinSetupViewModel>();
            pinSetup.Pin1 = pin;
            pinSetup.Pin2 = pin;
            var sync = ViewModelOf<AccountSyncView, AccountSyncViewModel>();
            WaitUntil(() => sync.OnboardingVM.ShowOnboarding);
            sync.OnboardingVM.CloseOnboardingCommand.Execute(null);
            if (App.Container.Resolve<IRestClientService>().CurrentClientServiceType == RestClientServiceTypes.Prod)
            {
                var notice = ViewModelOf<ScheduledMaintenancePopup, ScheduledMaintenancePopupViewModel>();
                notice.DoNotRemindChecked = true;
                notice.CloseScheduledMaintenancePopupCommand.Execute(null);
            }
            WaitForScreen<HomeView>();
            // The other tabs are built off the test's thread once Home shows.
            WaitUntil(() => XApplication.Current.MainPage is TabbedPage tabs && tabs.BindingContext is MainNavigationViewModel main && tabs.Children.Count == main.Tabs.Count);
        }

        /// <summary>The back-office server on a free port; TenantUrl is the client id that reaches its tenant acme.</summary>
        public static WebApplication StartBackOffice() => BackOffice.BackOfficeServer.Start("http://127.0.0.1:0");

        public static string TenantUrl(WebApplication server) => server.Urls.First() + "/acme";
    }
}
