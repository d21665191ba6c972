/*
 * Tests that drive the app in-process against a local back-office server started for each test and
 * disposed by its using declaration. After signing in through the SyncTests helpers, the web-view
 * tests open a screen by a command, a tab switch or a page callback. They then check the web
 * view's address and that its session cookie names a session the server still holds. Two of them
 * shorten the security token so the app sees its token go invalid within seconds, then expect a
 * fresh session once the page reports the expiry. The last two walk activation, PIN setup and the
 * first sync with failures injected, and put network access and display rotation back in finally
 * blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Autofac;
using BackOffice;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Renderers;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views;
using GARTEDOR.Mobile.Views.Controls;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Strings = GARTEDOR.Mobile.Resources.Resource;

namespace GARTEDOR.Mobile.Tests
{
    /// <summary>The portal pages in the app's web views, and the first sync without a network.</summary>
    public class WebTests
    {
        /// <summary>
        /// The control is the Content of the page's "webViewContainer" view; the cast throws if
        /// anything other than an AndroidWebView sits there.
        /// </summary>
        static AndroidWebView WebView(Page page) => (AndroidWebView)page.FindByName<ContentView>("webViewContainer").Content;

        /// <summary>The back-office session the web view's cookies open the page in, once it has its address.</summary>
        static string Session(AndroidWebView webview) =>
            webview.Source == null ? null : webview.CookieContainer?.GetCookies(webview.Source)[BackOfficeServer.SessionCookie]?.Value;

        /// <summary>
        /// Locks the shared state object, as the first-sync test does before editing it, so the
        /// lookup does not run against a dictionary being changed.
        /// </summary>
        static bool IsLive(WebApplication server, string session)
        {
            var state = server.Services.GetRequiredService<BackOfficeState>();
            lock (state) return state.Sessions.ContainsKey(session);
        }

        /// <summary>The back-office server with a short-lived security token.</summary>
        static WebApplication ShortTokenServer()
        {
            // The app keeps a minute in hand on the security token: with 1.2 minutes it lapses 12 s after each sign-in.
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "BackOfficeData", "data.json")));
            // The change is made to a parsed copy, so data.json stays as it is for the tests that
            // use the normal server.
            data["csrfTokenMinutes"] = 1.2;
            var file = Path.Combine(AppContext.BaseDirectory, "BackOfficeData", "short-token.json");
            // Overwrites the same file on every call, so each test gets a server reading the token
            // length just set.
            File.WriteAllText(file, data.ToJsonString());
            // Port 0 lets the system choose a free port; the tests read the real address from
            // server.Urls.
            return BackOfficeServer.Start("http://127.0.0.1:0", file);
        }

        [Fact]
        public void SearchTabOpensTheBookingPageInTheSessionAndSignsInAgainWhenThePageReportsItExpired()
        {
            using var server = ShortTokenServer();
            SyncTests.SignIn(server);
            AppHost.ViewModelOf<HomeView, HomeViewModel>().SearchCommand.Execute(null);
            var webview = WebView(AppHost.WaitForScreen<NeoWebView>());
            // WaitFor hands back the first non-null result, which is the session the page first
            // opened in.
            var first = AppHost.WaitFor(() => Session(webview));
            Assert.StartsWith(server.Urls.First() + "/acme/neo/?isRunningFromMobileApplication=true", webview.Source.AbsoluteUri);
            Assert.True(IsLive(server, first));
            // The page loads in the web view of its renderer, and the spinner stops.
            var native = ((AndroidWebViewRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer(webview)).Control;
            // Both conditions are needed: the native view must have finished the very address set
            // on the control, and the view model must have cleared IsBusy.
            AppHost.WaitUntil(() => native.FinishedUrl == webview.Source.AbsoluteUri && !((NeoWebViewModel)webview.BindingContext).IsBusy);
            Assert.Null(native.Error);

            var client = App.Container.Resolve<IRestClientService>();
            // With a 72 s token and a minute kept in hand, the client should mark it invalid about
            // 12 s after sign-in, well inside this wait.
            AppHost.WaitUntil(() => client.IsTokenInvalid, 30);
            // The same callback the portal page raises; the app answers it by signing in again and
            // giving the web view a new cookie.
            webview.SendCallback("authenticationExpired", null);
            // Only a session different from the first one ends the wait, so the old cookie still
            // being present does not count.
            var renewed = AppHost.WaitFor(() => Session(webview) is string session && session != first ? session : null);
            Assert.True(IsLive(server, renewed));
        }

        [Fact]
        public void ExpensePortalSignsInAgainWhenItGoesToTheLoginPageAfterARenewalFailedOffline()
        {
            using var server = ShortTokenServer();
            SyncTests.SignIn(server);
            App.Container.Resolve<INavigationService>().SwitchTabTo("MyExpensesTab");
            var webview = WebView(AppHost.WaitForScreen<ExpenseNeoWebView>());
            var first = AppHost.WaitFor(() => Session(webview));
            var client = App.Container.Resolve<IRestClientService>();
            AppHost.WaitUntil(() => client.IsTokenInvalid, 30);
            // Offline, the renewal for the page's report of the expiry fails at once.
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            try
            {
                webview.SendCallback("authenticationExpired", null);
                // Gives the failing renewal time to run while offline, before the finally block
                // restores the network.
                Thread.Sleep(1000);
            }
            finally
            {
                Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            }

            // Back online the app signs in again; the page then goes to the portal's sign-in page.
            AppHost.WaitUntil(() => !client.IsTokenInvalid);
            var native = ((AndroidWebViewRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer(webview)).Control;
            var login = server.Urls.First() + "/acme/login";
            // Stands in for the page itself navigating to the login address.
            native.NavigateFromPage(login);
            // The app takes over this navigation, so the native view is not left on the login
            // page.
            Assert.NotEqual(login, native.Url);
            var renewed = AppHost.WaitFor(() => Session(webview) is string session && session != first ? session : null);
            Assert.True(IsLive(server, renewed));
        }

        [Fact]
        public void PendingTripApprovalOpensTheSupervisionPage()
        {
            using var server = AppHost.StartBackOffice();
            SyncTests.SignIn(server);
            var home = AppHost.ViewModelOf<HomeView, HomeViewModel>();
            // Single throws unless the seeded pending items hold exactly one trip approval.
            home.PendingApprovalCommand.Execute(home.SupervisorService.AvailablePendingItems.Single(i => i.Type == SupervisionType.Trip));
            var webview = WebView(AppHost.WaitForScreen<SupervisorView>());
            Assert.True(IsLive(server, AppHost.WaitFor(() => Session(webview))));
            // The supervision page is opened as a route in the URL fragment of the portal address.
            Assert.StartsWith(server.Urls.First() + "/acme/neo/#supervision/trips", webview.Source.AbsoluteUri);
        }

        [Fact]
        public void LinkFromThePageOpensInTheLinkView()
        {
            using var server = AppHost.StartBackOffice();
            SyncTests.SignIn(server);
            App.Container.Resolve<INavigationService>().SwitchTabTo("SearchTab");
            var booking = WebView(AppHost.WaitForScreen<NeoWebView>());
            var link = server.Urls.First() + "/acme/neo/#policy";
            // The page asks the app to open a link through the openURL callback, which should
            // bring up a separate link screen.
            booking.SendCallback("openURL", link);
            var webview = WebView(AppHost.WaitForScreen<OpenUrlWebView>());
            // Session returns null until the view has a Source, so waiting for it also waits for
            // the address to be set.
            AppHost.WaitUntil(() => Session(webview) != null);
            Assert.Equal(link, webview.Source.AbsoluteUri);
        }

        [Fact]
        public void CameraAskedForByTheExpensePageShowsThePreviewUprightOnADeviceHeldUpsideDown()
        {
            using var server = AppHost.StartBackOffice();
            SyncTests.SignIn(server);
            var display = Android.App.DeviceScreen.Activity.WindowManager.DefaultDisplay;
            // The display is left upside down only for this test; the finally block turns it
            // upright again.
            display.Rotation = Android.Views.SurfaceOrientation.Rotation180;
            try
            {
                App.Container.Resolve<INavigationService>().SwitchTabTo("MyExpensesTab");
                WebView(AppHost.WaitForScreen<ExpenseNeoWebView>()).SendCallback("requestFile", "Camera");
                var capture = AppHost.WaitForScreen<CaptureReceiptView>().FindByName<CameraCaptureView>("captureView");
                var renderer = (Android.Views.View)AppHost.WaitFor(() => Xamarin.Forms.Platform.Android.Platform.GetRenderer(capture));
                // The back camera's sensor lies a quarter turn from the screen held upright, or upside down.
                var preview = renderer.FindViewById<Android.Views.TextureView>(Resource.Id.textureView).Bitmap;
                // Comparing both sizes as a tuple expects the preview to be the scene's height
                // wide and its width high, the swap that the quarter turn gives.
                Assert.Equal((Android.Hardware.Camera.Scene.Height, Android.Hardware.Camera.Scene.Width), (preview.Width, preview.Height));
            }
            finally
            {
                display.Rotation = Android.Views.SurfaceOrientation.Rotation0;
            }
        }

        [Fact]
        public void FirstSyncRetryThatFailsAgainShowsRetryAgain()
        {
            using var server = AppHost.StartBackOffice();
            AppHost.Start();
            SyncTests.Activate(AppHost.TenantUrl(server), "ACME-1001-A");
            var pinSetup = AppHost.ViewModelOf<PinSetupView, PinSetupViewModel>();
            // The server fails every trip request.
            var state = SyncTests.State(server);
            // Taken under the same lock IsLive uses; with the tenant's "trips" entry gone, the
            // trip request of each sync attempt fails.
            lock (state)
                state.Tenant("acme").Remove("trips");
            pinSetup.Pin1 = SyncTests.Pin;
            pinSetup.Pin2 = SyncTests.Pin;
            var sync = AppHost.ViewModelOf<AccountSyncView, AccountSyncViewModel>();
            // The first sync has to fail before the retry is worth testing.
            AppHost.WaitUntil(() => sync.SyncState == AccountSyncState.ConfigLoadingFailed);
            sync.RetryCommand.Execute(null);
            // Waiting for IsRetrying to drop means the retry has finished before its state is
            // checked.
            AppHost.WaitUntil(() => !sync.IsRetrying);
            Assert.Equal(AccountSyncState.ConfigLoadingFailed, sync.SyncState);
        }

        [Fact]
        public void FirstSyncWithoutNetworkShowsNoConnectionUntilRetriedOnline()
        {
            using var server = AppHost.StartBackOffice();
            AppHost.Start();
            SyncTests.Activate(AppHost.TenantUrl(server), "ACME-1001-A");
            var pinSetup = AppHost.ViewModelOf<PinSetupView, PinSetupViewModel>();
            // A weak PIN first: its popup's view model hears the network drop before any user is stored.
            pinSetup.Pin1 = "121212";
            AppHost.ViewModelOf<InvalidPinPopup, InvalidPinPopupViewModel>().TryAgainCommand.Execute(null);
            // The network drops as the first sync's page takes the screen.
            PropertyChangingEventHandler drop = null;
            // Declared first and assigned here so the handler can unsubscribe itself; the network
            // is therefore cut once, as the first MainPage change begins.
            drop = (sender, e) =>
            {
                if (e.PropertyName != nameof(Application.MainPage))
                    return;
                Application.Current.PropertyChanging -= drop;
                Connectivity.SetNetworkAccess(NetworkAccess.None);
            };
            Application.Current.PropertyChanging += drop;
            try
            {
                pinSetup.Pin1 = SyncTests.Pin;
                pinSetup.Pin2 = SyncTests.Pin;
                var sync = AppHost.ViewModelOf<AccountSyncView, AccountSyncViewModel>();
                AppHost.WaitUntil(() => sync.SyncState == AccountSyncState.NoConnection);
                // The onboarding overlay is closed before the retry is triggered.
                sync.OnboardingVM.CloseOnboardingCommand.Execute(null);
                sync.RetryCommand.Execute(null);
                // A retry while still offline brings up the internet-connection message, which has
                // to be dismissed here.
                AppHost.TapDialog(Strings.MessageBox_Internet_Connection_Needed_Message);

                Connectivity.SetNetworkAccess(NetworkAccess.Internet);
                // Online again, the retry gets through, and the scheduled-maintenance popup must
                // be closed before the home screen shows.
                sync.RetryCommand.Execute(null);
                var notice = AppHost.ViewModelOf<ScheduledMaintenancePopup, ScheduledMaintenancePopupViewModel>();
                notice.CloseScheduledMaintenancePopupCommand.Execute(null);
                AppHost.WaitForScreen<HomeView>();
            }
            finally
            {
                // Restores access even when an assertion fails, so later tests start online.
                Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            }
        }
    }
}
