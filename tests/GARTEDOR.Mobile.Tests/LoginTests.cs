/*
 * Drives one device through QR activation, a PIN login that takes the biometric offer, and a
 * fingerprint sign-in. One data folder is reused by three AppHost.Start calls, so each start finds
 * what the one before it saved. The first start checks that the scanner stops and resumes around
 * the typed-code page, then scans a code and tenant URL, sets the PIN and waits for the trips. The
 * second start takes the fingerprint offer, spends one wrong PIN, and logs in with the right one.
 * The third start waits for biometrics to be back, then signs in with the fingerprint.
 */
using System.IO;
using System.Linq;
using Autofac;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views;
using GARTEDOR.Mobile.Views.Controls;
using GARTEDOR.Mobile.Views.Controls.ContentViews;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Strings = GARTEDOR.Mobile.Resources.Resource;

namespace GARTEDOR.Mobile.Tests
{
    public class LoginTests
    {
        [Fact]
        public void QrActivationWithPinThenNextStartAsksThePin()
        {
            using var server = AppHost.StartBackOffice();
            // A fresh folder that the later AppHost.Start(home) calls reuse, so they come up as
            // the same activated device.
            var home = Directory.CreateTempSubdirectory("gartedor").FullName;
            AppHost.Start(home);
            AppHost.ViewModelOf<AppStarterView, AppStarterViewModel>().StartCommand.Execute(null);
            var qr = AppHost.ViewModelOf<QrActivationView, QrActivationViewModel>();
            // The typed-code page over the scanner and back: the camera stops meanwhile, and one scanner scans again.
            var scanner = AppHost.WaitFor(() => AppHost.Elements(AppHost.Screen).OfType<ZXingScannerView>().SingleOrDefault());
            qr.NoQRCommand.Execute(null);
            var manual = AppHost.ViewModelOf<AlternateActivationView, AlternateActivationViewModel>();
            // Opening the manual page must stop the camera at once, before any wait.
            Assert.False(scanner.IsScanning);
            manual.BackCommand.Execute(null);
            AppHost.WaitUntil(() => scanner.IsScanning);
            // Assert.Same proves that going back reuses the scanner already on the page rather
            // than building a second one.
            Assert.Same(scanner, AppHost.Elements(AppHost.WaitForScreen<QrActivationView>()).OfType<ZXingScannerView>().Single());
            // The scanned text is the activation code and the tenant URL, separated by one space.
            qr.ScanCommand.Execute(new Result("ACME-1001-A " + AppHost.TenantUrl(server), null, null, BarcodeFormat.QR_CODE));
            AppHost.SetPinAndSync("135790");
            var trips = AppHost.Elements(AppHost.Screen).OfType<UpComingTrips>().Single();
            AppHost.WaitUntil(() => trips.IsVisible && AppHost.Elements(trips).OfType<Label>().Any(l => l.Text == "Customer meeting Paris"));
            // The trip's picture is taken from the server's city images, here Paris's.
            Assert.EndsWith("/home/images/cities/paris.webp", ((UriImageSource)AppHost.Elements(trips).OfType<Image>().First().Source).Uri.AbsolutePath);

            AppHost.Start(home);
            var login = AppHost.ViewModelOf<LoginView, LoginViewModel>();
            // The fingerprint button shows; its offer, once taken, turns biometrics on at the PIN login.
            var biometric = AppHost.WaitFor(() => AppHost.Elements(AppHost.Screen).OfType<ContentButton>().SingleOrDefault(b => b.AutomationId == "BiometricLoginButton" && b.IsVisible));
            Assert.Contains(AppHost.Elements(biometric).OfType<Label>(), l => l.Text == Strings.Biometric_TouchID_Label);
            biometric.Command.Execute(null);
            AppHost.TapDialog(string.Format(Strings.LoginView_BiometricSuggestion_Message, Strings.Biometric_TouchID_Label));
            AppHost.TapDialog(Strings.LoginView_BiometricSuggestion_Confirmation_Message);
            login.Pin = "999999";
            AppHost.TapDialog(Strings.Message_PinIncorrect);
            // One wrong PIN leaves 3 attempts; RuleTests shows three wrong PINs leave 1 and the
            // fourth resets.
            Assert.Equal("3 " + Strings.LoginView_RemainingAttempts, login.RemainingAttemptMessage);
            login.Pin = "135790";
            AppHost.WaitForScreen<HomeView>();

            // At the next start, once biometrics are restored, a fingerprint signs in (the login page may have asked for it already).
            AppHost.Start(home);
            AppHost.WaitUntil(() => App.Container.Resolve<ISettingsService>().IsBiometricsEnabled);
            AppHost.Elements(AppHost.Screen).OfType<ContentButton>().SingleOrDefault(b => b.AutomationId == "BiometricLoginButton")?.Command.Execute(null);
            AppHost.WaitForScreen<HomeView>();
        }
    }
}
