/*
 * Walks the first-run activation by hand: from the welcome screen past the QR scanner to manual
 * code entry, through a refused PIN, then PIN setup and the first sync. It ends by checking that
 * the REST client follows the device's network.
 */
using Autofac;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views;
using Xamarin.Essentials;
using Xunit;

namespace GARTEDOR.Mobile.Tests
{
    public class ActivationTests
    {
        [Fact]
        public void ManualDemoActivationSetsPinAndSyncsToMainTabs()
        {
            AppHost.Start();
            AppHost.ViewModelOf<AppStarterView, AppStarterViewModel>().StartCommand.Execute(null);
            AppHost.ViewModelOf<QrActivationView, QrActivationViewModel>().NoQRCommand.Execute(null);
            var manual = AppHost.ViewModelOf<AlternateActivationView, AlternateActivationViewModel>();
            // With "demo" as both the code and the client ID, the app is expected to use its demo
            // back end, which the network check below relies on.
            manual.ActivationCode = manual.ClientID = "demo";
            manual.NextCommand.Execute(null);
            var pinSetup = AppHost.ViewModelOf<PinSetupView, PinSetupViewModel>();
            // 121212 is expected to be refused with InvalidPinPopup; Try again returns to PIN
            // setup for SetPinAndSync.
            pinSetup.Pin1 = "121212";
            AppHost.ViewModelOf<InvalidPinPopup, InvalidPinPopupViewModel>().TryAgainCommand.Execute(null);
            AppHost.SetPinAndSync("135790");
            // The demo back end in use reports the network it loses.
            try
            {
                // Connectivity is static and shared with later tests, so the network is restored
                // in finally even if the assertion fails.
                Connectivity.SetNetworkAccess(NetworkAccess.None);
                Assert.False(App.Container.Resolve<IRestClientService>().IsConnected);
            }
            finally
            {
                Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            }
        }
    }
}
