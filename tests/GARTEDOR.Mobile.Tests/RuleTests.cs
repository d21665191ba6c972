/*
 * Checks single rules in isolation. Some tests start the app and resolve services from
 * App.Container. Others build a UserSettingsModel directly and need no start. The login test
 * shares SyncTests' sign-in helper and PIN, and restarts on the same folder to show that the
 * wrong-PIN count is saved on the device.
 */
using System;
using System.Linq;
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views;
using Xunit;
using Strings = GARTEDOR.Mobile.Resources.Resource;

namespace GARTEDOR.Mobile.Tests
{
    /// <summary>
    /// The rules the jobs rest on: demo answers and the trip filter, PIN rules, activation expiry,
    /// user settings from the server.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void DemoBackEndListsBookedTripsAheadSoonestFirst()
        {
            AppHost.Start();
            // "demo" as both client and code selects the built-in demo back end, so this test
            // starts no server.
            SyncTests.Activate("demo", "demo");
            AppHost.SetPinAndSync(SyncTests.Pin);

            Assert.Equal("Alex", App.Container.Resolve<ISettingsService>().UserSettings.Firstname);
            var trips = App.Container.Resolve<ITripSyncService>();
            // The demo's Lyon trip has ended: only the four ahead are listed, the first three as upcoming.
            Assert.Equal(new[] { 1001, 1002, 1003, 1004 }, trips.FutureTrips.Select(t => t.Id));
            Assert.Equal(new[] { 1001, 1002, 1003 }, trips.UpComingTrips.Select(t => t.Id));
            // My trips shows the price as its whole part and its cents: 842.60.
            Assert.Equal(("842", ".60"), (trips.FutureTrips[0].PriceNonDecimal, trips.FutureTrips[0].PriceDecimal));
        }

        [Theory]
        [InlineData("112112", false)]
        [InlineData("345678", false)]
        [InlineData("876543", false)]
        [InlineData("123457", true)]
        public void WeakPinsAreRefused(string pin, bool strong)
        {
            AppHost.Start();
            // The rule is checked on the view model resolved straight from the container, without
            // opening the PIN screen.
            Assert.Equal(strong, App.Container.Resolve<PinSetupViewModel>().CheckIfPinValid(pin));
        }

        [Fact]
        public void WrongPinsCountAcrossRestartsAndTheFourthResetsTheApp()
        {
            using var server = AppHost.StartBackOffice();
            var home = SyncTests.SignIn(server);

            AppHost.Start(home);
            var login = AppHost.ViewModelOf<LoginView, LoginViewModel>();
            // Three wrong PINs, each one's dialog tapped away before the next is typed.
            for (var i = 0; i < 3; i++)
            {
                login.Pin = "999999";
                AppHost.TapDialog(Strings.Message_PinIncorrect);
            }

            // A restart on the same folder shows that the count was saved rather than held in
            // memory.
            AppHost.Start(home);
            login = AppHost.ViewModelOf<LoginView, LoginViewModel>();
            // Four attempts in all: three spent, so one remains.
            Assert.Equal("1 " + Strings.LoginView_RemainingAttempts, login.RemainingAttemptMessage);
            login.Pin = "999999";
            AppHost.TapDialog(Strings.Message_AccountDeactivate);
            AppHost.WaitForScreen<AppStarterView>();
            // The reset takes the device out of the completed activation, back to the welcome
            // page.
            Assert.NotEqual(ActivationState.Completed, App.Container.Resolve<ISettingsService>().ActivationState);
        }

        [Theory]
        [InlineData(40, false, null)]
        [InlineData(12.5, true, "12")]
        [InlineData(0.5, true, "today")]
        public void ActivationExpiryIsWarnedWithinThirtyDays(double daysLeft, bool warned, string message)
        {
            var settings = new UserSettingsModel { AuthenticationFactorExpirationDate = DateTime.Now.AddDays(daysLeft) };
            // Every row's date lies ahead, so none counts as expired.
            Assert.False(settings.IsAuthenticationFactorExpired);
            Assert.Equal(warned, settings.ShowExpirationWarning);
            if (warned)
            {
                Assert.Contains(message, settings.ExpirationMessage);
            }
        }

        [Fact]
        public void ServerUserSettingsUpdateTheUserAndMissingKeysResetDematAndAnalytics()
        {
            var settings = new UserSettingsModel { Title = "Mr", Firstname = "John" };
            // Title is not in this JSON, so "Mr" stays. The firstName "Jane" replaces "John", and
            // the demat string "Spain" maps to its enum value.
            settings.UpdateWith("{\"isOcrEnabled\":true,\"firstName\":\"Jane\",\"lastName\":\"Doe\",\"language\":\"fr\",\"dematerializationSpecificProcess\":\"Spain\",\"analyticsEnabled\":true,\"analyticsKey\":\"k1\"}");
            Assert.Equal(("Mr", "Jane", "Doe", "fr", true), (settings.Title, settings.Firstname, settings.LastName, settings.Language, settings.IsOcrEnabled));
            Assert.Equal(DematSpecificProcesses.Spain, settings.DematProcess);
            Assert.Equal((true, "k1"), (settings.AnalyticsConfig.Enabled, settings.AnalyticsConfig.Key));

            // A second update with only a null title: the null does not clear Title, and the
            // absent keys leave names alone but reset demat to None and analytics to off with an
            // empty key.
            settings.UpdateWith("{\"title\":null}");
            Assert.Equal(("Mr", "Jane"), (settings.Title, settings.Firstname));
            Assert.Equal(DematSpecificProcesses.None, settings.DematProcess);
            Assert.Equal((false, ""), (settings.AnalyticsConfig.Enabled, settings.AnalyticsConfig.Key));
        }
    }
}
