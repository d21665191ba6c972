using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BackOffice;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using Strings = GARTEDOR.Mobile.Resources.Resource;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace GARTEDOR.Mobile.Tests
{
    /// <summary>The app's own RestClientProdService against the back-office stand-in, from the manual activation screen on.</summary>
    public class BackOfficeTests
    {
        const string Code = "ACME-1001-A", Pin = "135790";

        static T Resolve<T>() => App.Container.Resolve<T>();

        /// <summary>Starts the app and activates it with the code through the manual activation screen and the PIN setup.</summary>
        static ISettingsService Activate(WebApplication server, string code = Code, string home = null)
        {
            AppHost.Start(home);
            AppHost.ViewModelOf<AppStarterView, AppStarterViewModel>().StartCommand.Execute(null);
            AppHost.ViewModelOf<QrActivationView, QrActivationViewModel>().NoQRCommand.Execute(null);
            var manual = AppHost.ViewModelOf<AlternateActivationView, AlternateActivationViewModel>();
            manual.ClientID = AppHost.TenantUrl(server);
            manual.ActivationCode = code;
            manual.NextCommand.Execute(null);
            var pinSetup = AppHost.ViewModelOf<PinSetupView, PinSetupViewModel>();
            pinSetup.Pin1 = Pin;
            pinSetup.Pin2 = Pin;
            return Resolve<ISettingsService>();
        }

        static ITripSyncService SyncedTrips(ISettingsService settings)
        {
            var trips = Resolve<ITripSyncService>();
            AppHost.WaitUntil(() => settings.ActivationState == ActivationState.Completed && trips.FutureTrips.Any());
            return trips;
        }

        [Fact]
        public async Task ActivationSignsInWithCsrfAndLoadsSettingsAndTrips()
        {
            await using var server = AppHost.StartBackOffice();
            var settings = Activate(server);
            var trips = SyncedTrips(settings);
            var client = Resolve<IRestClientProdService>();
            Assert.False(client.IsTokenInvalid);
            Assert.Equal("1001", settings.User.Id);
            Assert.Contains("\"firstName\":\"John\"", settings.UserSettings.UserSettingsJsonContent);
            Assert.Equal(new[] { "Customer meeting Paris", "Conference London" }, trips.FutureTrips.Select(t => t.Name));
            Assert.Equal(GARTEDORRestStatus.Forbidden, (await client.TokenAccessActivation(new ActivationModel { ActivationCode = Code })).Status);
        }

        /// <summary>A lost session is signed in again and the call retried; a revoked token (401 at sign-in) fails the call but keeps the device activated.</summary>
        [Fact]
        public async Task UnauthorizedSignsInAgainAndNeverResets()
        {
            await using var server = AppHost.StartBackOffice();
            var trips = SyncedTrips(Activate(server));
            var state = server.Services.GetRequiredService<BackOfficeState>();
            lock (state) state.Sessions.Clear();
            Assert.Equal(GARTEDORRestStatus.Ok, await trips.RefreshData());
            lock (state) { state.Sessions.Clear(); state.Tokens.Clear(); }
            Assert.Equal(GARTEDORRestStatus.Error, await trips.RefreshData());
            Assert.Equal(ActivationState.Completed, Resolve<ISettingsService>().ActivationState);
        }

        /// <summary>The PIN setup and the reset each tell the user.</summary>
        [Fact]
        public async Task DeactivatedUserIsResetToWelcome()
        {
            await using var server = AppHost.StartBackOffice();
            var settings = Activate(server, "ACME-1003");
            AppHost.TapDialog(Strings.Message_AccountDeactivate);
            AppHost.TapDialog(Strings.Message_AccountDeactivate);
            AppHost.WaitForScreen<AppStarterView>();
            Assert.Null(settings.ClientID);
            // No key is left to encrypt with until a new PIN is set.
            Assert.Null(settings.GetPassInUse());
        }

        /// <summary>A sign-in answered 503 asks the server's root (its port kept) for the window and shows its end.</summary>
        [Fact]
        public async Task MaintenanceAtLoginShowsItsEndDate()
        {
            var home = Directory.CreateTempSubdirectory("gartedor").FullName;
            string url;
            await using (var server = AppHost.StartBackOffice())
            {
                url = server.Urls.First();
                SyncedTrips(Activate(server, home: home));
            }
            var end = DateTime.Now.AddHours(2);
            await using var maintenance = BackOfficeServer.Start(new[] { "--urls", url, "--maintenance", end.ToString("o") });
            AppHost.Start(home);
            AppHost.ViewModelOf<LoginView, LoginViewModel>().Pin = Pin;
            AppHost.TapDialog(string.Format(Strings.Maintenance_Alert_Body_Date, $"{end:f}"));
        }
    }
}
