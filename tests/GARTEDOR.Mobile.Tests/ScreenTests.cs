/*
 * Exercises screens and Android entry points one by one: bad QR text, SSO through managed app
 * restrictions and an app link, the home menu, web links given at start, and push notifications.
 * DeviceScreen is used to observe the apps the app opens, the dialogs it shows, its notifications
 * and its badge count. Some tests start the BackOffice server for a tenant URL. Others use the
 * demo back end or no server at all.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Messaging;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views;
using Xunit;
using ZXing;
using Strings = GARTEDOR.Mobile.Resources.Resource;

namespace GARTEDOR.Mobile.Tests
{
    public class ScreenTests
    {
        [Theory]
        [InlineData("WRONG-CODE {0}", nameof(Strings.Message_InvalidActivationCode))]
        [InlineData("ACME-1001-A http://[bad", nameof(Strings.Message_InvalidClientId))]
        public void BadQrTextShowsTheError(string qrText, string message)
        {
            using var server = AppHost.StartBackOffice();
            AppHost.Start();
            AppHost.ViewModelOf<AppStarterView, AppStarterViewModel>().StartCommand.Execute(null);
            var qr = AppHost.ViewModelOf<QrActivationView, QrActivationViewModel>();
            qr.ScanCommand.Execute(new Result(string.Format(qrText, AppHost.TenantUrl(server)), null, null, BarcodeFormat.QR_CODE));
            // InlineData needs constants, so each row carries the resource's name, looked up here
            // for its text.
            var expected = Strings.ResourceManager.GetString(message);
            // The error is set after the scan is handled, hence the wait rather than a direct
            // assert.
            AppHost.WaitUntil(() => qr.ErrorMessage == expected);
        }

        [Fact]
        public void SsoTokenFromTheAppLinkActivates()
        {
            using var server = AppHost.StartBackOffice();
            var host = AppHost.Start();
            var config = new Bundle();
            // Managed configuration: the SSO access URL and the tenant, set as app restrictions,
            // then passed through a pause and resume of the activity before SSO starts.
            config.PutString("Neo_AccessUrl", server.Urls.First() + "/sso?client=acme");
            config.PutString("Neo_ClientId", AppHost.TenantUrl(server));
            ((RestrictionsManager)host.Activity.GetSystemService(Context.RestrictionsService)).ApplicationRestrictions = config;
            host.Instrumentation.CallActivityOnPause(host.Activity);
            host.Instrumentation.CallActivityOnResume(host.Activity);
            // The count before SSO starts, so that a newly opened browser can be told from earlier
            // ones.
            var opened = DeviceScreen.OpenedApps.Count;

            AppHost.ViewModelOf<AppStarterView, AppStarterViewModel>().StartSSOCommand.Execute(null);
            AppHost.WaitUntil(() => DeviceScreen.OpenedApps.Count > opened);
            // The app keeps the configured URL and appends a relayState beginning with
            // handler.activateMobile.
            Assert.StartsWith(server.Urls.First() + "/sso?client=acme&relayState=handler.activateMobile.", DeviceScreen.OpenedApps.Last().Data.ToString());
            // The identity provider's answer comes back as an app link carrying the token,
            // delivered to the running activity as a new intent.
            host.Instrumentation.CallActivityOnNewIntent(host.Activity, new Intent(Intent.ActionView, Android.Net.Uri.Parse("com.mykds://activateMobile?token=ACME-1002")));
            AppHost.WaitForScreen<AccountSyncView>();
        }

        [Fact]
        public void HomeOpensTheMenuPopupAndTheAccount()
        {
            AppHost.Start();
            AppHost.ViewModelOf<AppStarterView, AppStarterViewModel>().StartCommand.Execute(null);
            // "demo demo" scans as client and code for the demo back end, so no server is needed.
            AppHost.ViewModelOf<QrActivationView, QrActivationViewModel>().ScanCommand.Execute(new Result("demo demo", null, null, BarcodeFormat.QR_CODE));
            AppHost.SetPinAndSync("135790");
            var home = AppHost.ViewModelOf<HomeView, HomeViewModel>();
            home.OpenHomePageMenuCommand.Execute(null);
            // The popup is closed before the account command, which then opens the account screen.
            AppHost.ViewModelOf<HomePageMenuPopup, HomePageMenuPopupViewModel>().ClosePopupAnimatedCommand.Execute(null);
            home.AccountCommand.Execute(null);
            AppHost.WaitForScreen<AccountView>();
        }

        [Theory]
        [InlineData("https://host1.example/login?RelayState=home.travelerTripView", false)]
        [InlineData("https://host1.example/login?RelayState=home.unknown", true)]
        public void WebLinkAtStartIsAnsweredWhenUnsupported(string uri, bool answered)
        {
            // DeviceScreen.Dialogs keeps earlier dialogs, so only those after this count are
            // looked at.
            var before = DeviceScreen.Dialogs.Count;
            AppHost.Start(uri: uri);
            Assert.Equal(answered, DeviceScreen.Dialogs.Skip(before).OfType<AlertDialog>().Any(d => d.Message == Strings.AndroidUnsupported_Applink_Message));
            if (answered)
            {
                // Tapping the dialog away so it is not left open.
                AppHost.TapDialog(Strings.AndroidUnsupported_Applink_Message);
            }
        }

        [Fact]
        public void PushedMessageNotifiesAndRaisesTheBadgeUntilResume()
        {
            var host = AppHost.Start();
            // The service is built directly and given a message whose eventType picks the
            // notification's title and body.
            new NotificationService().OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["eventType"] = "TripSubmission" }));
            var notification = Assert.Single(DeviceScreen.Notifications);
            Assert.Equal((Strings.Notification_Approval_Request_Title, Strings.Notification_Travel_Trip_Body), (notification.Title, notification.Text));
            Assert.Equal(1, DeviceScreen.Badge);
            // A second message before the first is tapped: each notification opens the app with its own text.
            new NotificationService().OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["eventType"] = "ExpenseReportSubmission" }));
            // Each notification's content intent carries its own body, so tapping either opens the
            // app with its own text.
            Assert.Equal(new[] { Strings.Notification_Travel_Trip_Body, Strings.Notification_Expense_Report_Body }, DeviceScreen.Notifications.Select(n => n.ContentIntent.Intent.Extras["body"]));
            Assert.Equal(2, DeviceScreen.Badge);
            // A pause and resume of the activity clears every notification and sets the badge back
            // to 0.
            host.Instrumentation.CallActivityOnPause(host.Activity);
            host.Instrumentation.CallActivityOnResume(host.Activity);
            Assert.Empty(DeviceScreen.Notifications);
            Assert.Equal(0, DeviceScreen.Badge);
        }
    }
}
