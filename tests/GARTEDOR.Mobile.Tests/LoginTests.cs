using System.IO;
using Android.App;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views;
using Xunit;
using ZXing;
using Strings = GARTEDOR.Mobile.Resources.Resource;

namespace GARTEDOR.Mobile.Tests
{
    public class LoginTests
    {
        [Fact]
        public void QrActivationWithPinThenNextStartAsksThePin()
        {
            using var server = AppHost.StartBackOffice();
            var home = Directory.CreateTempSubdirectory("gartedor").FullName;
            AppHost.Start(home);
            AppHost.ViewModelOf<AppStarterView, AppStarterViewModel>().StartCommand.Execute(null);
            var qr = AppHost.ViewModelOf<QrActivationView, QrActivationViewModel>();
            qr.ScanCommand.Execute(new Result("ACME-1001-A " + AppHost.TenantUrl(server), null, null, BarcodeFormat.QR_CODE));
            AppHost.SetPinAndSync("135790");

            AppHost.Start(home);
            var login = AppHost.ViewModelOf<LoginView, LoginViewModel>();
            login.Pin = "999999";
            AppHost.TapDialog(Strings.Message_PinIncorrect);
            Assert.Equal("3 " + Strings.LoginView_RemainingAttempts, login.RemainingAttemptMessage);
            login.Pin = "135790";
            AppHost.TapDialog(Strings.Activation_Expiration_Title, DialogButtonType.Negative);
            AppHost.WaitForScreen<HomeView>();
        }
    }
}
