/*
 * Drives the running app through its view models as a user would. Each test starts it with
 * AppHost.Start in a fresh data folder, waits for a screen, acts on that screen's view model, and
 * then asserts on the screens that follow or on saved settings. SignInWithDemo activates against
 * the demo back end and sets the shared PIN, which leaves the app on its main tabs. Settings
 * resolves the settings service from App.Container on every read, so after a restart it reflects
 * that start.
 */
using System.IO;
using System.Linq;
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Forms;
using Xunit;
using Strings = GARTEDOR.Mobile.Resources.Resource;

namespace GARTEDOR.Mobile.Tests
{
    /// <summary>
    /// The welcome page's terms, the legacy password login, the account area and the app's sleep and resume.
    /// </summary>
    public class AccountTests
    {
        static ISettingsService Settings => App.Container.Resolve<ISettingsService>();

        /// <summary>
        /// Returns the host so that a test can drive the activity's lifecycle afterwards, as
        /// ResumeAsksThePinAgain does.
        /// </summary>
        static AppHost SignInWithDemo()
        {
            var host = AppHost.Start();
            SyncTests.Activate("demo", "demo");
            AppHost.SetPinAndSync(SyncTests.Pin);
            return host;
        }

        [Fact]
        public void TermsOpenFromWelcomeAndBackCloses()
        {
            AppHost.Start();
            AppHost.ViewModelOf<AppStarterView, AppStarterViewModel>().TermsConditionsCommand.Execute(null);
            AppHost.ViewModelOf<TermsAndConditionsView, TermsAndConditionsViewModel>().BackCommand.Execute(null);
            AppHost.WaitForScreen<AppStarterView>();
        }

        [Fact]
        public void LegacyPasswordLoginUpgradesToPin()
        {
            // The server is disposed when the test ends; the app reaches its tenant through the
            // client id that TenantUrl builds from the server's port.
            using var server = AppHost.StartBackOffice();
            // Both later starts reuse this folder, so the preferences written below are what the
            // restarted app reads.
            var home = Directory.CreateTempSubdirectory("gartedor").FullName;
            AppHost.Start(home);
            SyncTests.Activate(AppHost.TenantUrl(server), "ACME-1001-A");
            // An install of a build older than 18.1: the password and the activation kept in plain preferences, no PIN.
            var token = AppHost.ViewModelOf<PinSetupView, PinSetupViewModel>().ActivationToken;
            // The keys are written through ISettings directly rather than through
            // ISettingsService, so they sit where the older build kept them.
            var preferences = App.Container.Resolve<ISettings>();
            preferences.Set("Password", "legacy-pass");
            preferences.SetObject(nameof(Settings.ActivationToken), token);
            preferences.Set("SettingsVersion", "18.0.0");
            // With activation marked completed and a SettingsVersion older than 18.1, the next
            // start is expected to land on OldLoginView, not on PIN setup.
            Settings.ActivationState = ActivationState.Completed;

            AppHost.Start(home);
            var login = AppHost.ViewModelOf<OldLoginView, OldLoginViewModel>();
            login.Password = "legacy-pass";
            login.LoginCommand.Execute(null);
            // Waits for the dialog whose message or title is this text and taps its positive
            // button, which is expected to lead on to PIN setup.
            AppHost.TapDialog(Strings.Message_AccountLocked_Pending_PinUpgrade);
            AppHost.SetPinAndSync(SyncTests.Pin);
            Assert.True(Settings.UsesPinPassword);

            // A build between 18.1 and 20.1.2 is upgraded once: its version is saved.
            App.Container.Resolve<ISettings>().Set("SettingsVersion", "19.0.0");
            // After this restart, the stored SettingsVersion must equal the app's current
            // Settings.Version; it is rewritten from 19.0.0, so the upgrade does not run again.
            AppHost.Start(home);
            Assert.Equal(Settings.Version, App.Container.Resolve<ISettings>().Get("SettingsVersion"));
        }

        [Fact]
        public void SettingsEnableBiometricsAfterPinVerificationAndPrivacyPolicyOpens()
        {
            SignInWithDemo();
            AppHost.ViewModelOf<HomeView, HomeViewModel>().AccountCommand.Execute(null);
            var account = AppHost.ViewModelOf<AccountView, AccountViewModel>();
            account.SettingsCommand.Execute(null);
            var settings = AppHost.ViewModelOf<SettingsView, SettingsViewModel>();
            // FallbackRequested makes the biometric prompt send the user to PIN verification
            // instead. CrossFingerprint.Current is shared by every later test, hence the reset in
            // finally.
            CrossFingerprint.Current.Outcome = FingerprintAuthenticationResultStatus.FallbackRequested;
            try
            {
                settings.ToggleBiometricsCommand.Execute(null);
                // This page instance is kept so the keypad is read from the same page after the
                // modal round trip below.
                var pinPage = AppHost.WaitForScreen<PinVerificationView>();
                // Another page over the PIN page and back: the PIN typed on its keypad is still checked.
                App.Container.Resolve<INavigationService>().PushModalAsync(typeof(TermsAndConditionsViewModel));
                AppHost.ViewModelOf<TermsAndConditionsView, TermsAndConditionsViewModel>().BackCommand.Execute(null);
                AppHost.WaitForScreen<PinVerificationView>();
                foreach (var digit in SyncTests.Pin)
                {
                    // Each key is found by AutomationId, for example "pinButton1" for the digit 1,
                    // and tapped with SendClicked.
                    AppHost.Elements(pinPage).OfType<Button>().Single(b => b.AutomationId == "pinButton" + digit).SendClicked();
                }
                AppHost.WaitForScreen<SettingsView>();
                // Both the view model and the saved setting must turn on; the wait gives the save
                // time to finish after the screen changes.
                AppHost.WaitUntil(() => settings.IsBiometricsEnabled && Settings.IsBiometricsEnabled);
            }
            finally
            {
                CrossFingerprint.Current.Outcome = FingerprintAuthenticationResultStatus.Succeeded;
            }
            settings.BackCommand.Execute(null);
            AppHost.WaitForScreen<AccountView>();
            account.PrivacyPolicyCommand.Execute(null);
            AppHost.WaitForScreen<PrivacyPolicyView>();
        }

        [Fact]
        public void ResumeAsksThePinAgain()
        {
            var host = SignInWithDemo();
            // Pausing and then resuming through Instrumentation acts as leaving the app and coming
            // back; the app is then expected to ask for the PIN on LoginView.
            host.Instrumentation.CallActivityOnPause(host.Activity);
            host.Instrumentation.CallActivityOnResume(host.Activity);
            // Only the property is set and no command is executed, so the view model must act once
            // the PIN is complete.
            AppHost.ViewModelOf<LoginView, LoginViewModel>().Pin = SyncTests.Pin;
            AppHost.WaitForScreen<HomeView>();
        }
    }
}
