/*
 * Covers what a signed-in app exchanges with the BackOffice server: branding kept across starts,
 * error metrics uploaded once a delay has passed, calendar months uploaded only when they change,
 * and PDF files handed to the expense portal in base64 chunks. SignIn returns the app's data
 * folder, and a later AppHost.Start on it acts as the next launch. State exposes the server's
 * BackOfficeState, which every test locks before reading or clearing it. Insert and AddEvent write
 * rows into Android's calendar provider, and Sync waits on the sync dates kept in the settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Provider;
using Autofac;
using BackOffice;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views;
using GARTEDOR.Mobile.Views.Controls;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Strings = GARTEDOR.Mobile.Resources.Resource;

namespace GARTEDOR.Mobile.Tests
{
    /// <summary>
    /// What a signed-in app exchanges with the back office: branding, error reports, calendar slices,
    /// and the files the expense portal asks for.
    /// </summary>
    public class SyncTests
    {
        /// <summary>
        /// Public so that other test classes, such as RuleTests, sign in with the same PIN.
        /// </summary>
        public const string Pin = "135790";

        static T Resolve<T>() => App.Container.Resolve<T>();

        /// <summary>
        /// Taken from the server's own services. Callers lock the object for each read or change.
        /// </summary>
        public static BackOfficeState State(WebApplication server) => server.Services.GetRequiredService<BackOfficeState>();

        /// <summary>Manual activation, as the welcome page's "no QR code" form sends it.</summary>
        public static void Activate(string clientId, string code)
        {
            // Resolved from the container rather than reached through its screen, so it works
            // right after a start, as RuleTests uses it with the demo client.
            var manual = Resolve<AlternateActivationViewModel>();
            manual.ClientID = clientId;
            manual.ActivationCode = code;
            manual.NextCommand.Execute(null);
        }

        /// <summary>Activates user 1001 of tenant acme in the app's data folder home (a new one by default), through to the main tabs.</summary>
        public static string SignIn(WebApplication server, string home = null)
        {
            // A new temporary folder when none is given. It is returned so that a later start can
            // reuse it.
            home ??= Directory.CreateTempSubdirectory("gartedor").FullName;
            AppHost.Start(home);
            Activate(AppHost.TenantUrl(server), "ACME-1001-A");
            AppHost.SetPinAndSync(Pin);
            return home;
        }

        [Fact]
        public void ServerBrandingIsAppliedAndKeptForTheNextStart()
        {
            using var server = AppHost.StartBackOffice();
            var home = SignIn(server);
            var logo = Resolve<ISettingsService>().Branding.NavBarLogo;
            // The logo saved on the device is byte for byte the header image the server serves
            // from BackOfficeData.
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "BackOfficeData", "images", "acme-header.png")), File.ReadAllBytes(logo));

            AppHost.Start(home);
            // After a restart, and before any login, the app's resources already hold the saved
            // colour and the saved logo path.
            var resources = Application.Current.Resources;
            Assert.Equal(Color.FromHex("#FF0A3D62"), resources["NavBarBgColor"]);
            Assert.Equal(logo, ((FileImageSource)resources["NavBarLogo"]).File);
        }

        [Fact]
        public void RecordedExceptionIsKeptAndSentWhenTheAppSignsInAgain()
        {
            using var server = AppHost.StartBackOffice();
            var home = SignIn(server);
            var settings = Resolve<ISettingsService>();
            // The exception is stored in the device's error metrics until an upload takes it.
            Resolve<IStatisticsService>().RecordException("SyncTests", new InvalidOperationException("lost connection"));
            Assert.Contains(settings.DataRepo.ErrorMetricData, e => e.ErrMsg == "lost connection");

            // The sending delay has passed, and the server has ended the session: the next refresh signs in again.
            settings.LastStatsSentDate = DateTime.Now.AddMilliseconds(-Constants.SEND_ERROR_METRICS_DELAY);
            var state = State(server);
            // With no session left on the server, the refresh's first call must sign in again
            // before anything is sent.
            lock (state)
                state.Sessions.Clear();
            AppHost.ViewModelOf<HomeView, HomeViewModel>().RefreshHomeCommand.Execute(null);
            AppHost.WaitUntil(() => { lock (state) return state.ErrorLogs.Any(l => l.ToJsonString().Contains("lost connection")); });
            // Taken: removed from the device, and the sending date moved.
            AppHost.WaitUntil(() => !settings.DataRepo.ErrorMetricData.Any(e => e.ErrMsg == "lost connection") && DateTime.Now - settings.LastStatsSentDate < TimeSpan.FromMinutes(1));

            // What a short session records is sent right after the next start's sign-in, once the delay has passed.
            Resolve<IStatisticsService>().RecordException("SyncTests", new InvalidOperationException("short session"));
            settings.LastStatsSentDate = DateTime.Now.AddMilliseconds(-Constants.SEND_ERROR_METRICS_DELAY);
            AppHost.Start(home);
            // The PIN login leads to the sign-in after which the stored error is sent.
            AppHost.ViewModelOf<LoginView, LoginViewModel>().Pin = Pin;
            AppHost.WaitUntil(() => { lock (state) return state.ErrorLogs.Any(l => l.ToJsonString().Contains("short session")); });
        }

        [Fact]
        public void CalendarSyncSendsOnlyChangedMonthsAndKeepsTheirChecksums()
        {
            using var server = AppHost.StartBackOffice();
            var home = SignIn(server);
            var settings = Resolve<ISettingsService>();
            var slices = State(server).CalendarSlices;
            // A calendar named "Work", created as another app would create it. Its row id is what
            // the sync list knows it by.
            var calendarId = Insert(CalendarContract.Calendars.ContentUri, c => c.Put(CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName, "Work"));
            // The event runs today from 09:30 to 12:15: 9.5 hours and 12.25 hours after midnight.
            AddEvent(calendarId, "Standup", DateTime.Today.AddHours(9.5), DateTime.Today.AddHours(12.25));

            var calendars = Resolve<CalendarSyncViewModel>();
            calendars.OnAppearing();
            // OnAppearing starts listing the device's calendars, and the list is ready only once
            // IsInitialized is set.
            AppHost.WaitUntil(() => calendars.CalendarSync.IsInitialized);
            var work = calendars.CalendarSync.Items.Single(c => c.Id == calendarId);
            // Turning the switch on starts the first sync.
            Sync(settings, () => work.SyncEnabled = true);
            // 24 past months by checksum only, and 15 months with events: all new to the server.
            Assert.Equal(DateTime.MinValue, settings.LastCalendarSyncFailDate);
            Assert.Equal(39, settings.InternalCalendarSlices.Count);
            lock (slices)
            {
                // The server holds one slice per month, keyed by tenant, user and year-month.
                Assert.Equal(39, slices.Count);
                Assert.Contains("Standup", slices[$"acme/1001/{DateTime.Today:yyyy-MM}"].ToJsonString());
                // Cleared so that the next sync's uploads are all that remain.
                slices.Clear();
            }

            // The first day of next month; the new event there runs from 14:00 to 15:00.
            var nextMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
            AddEvent(calendarId, "Review", nextMonth.AddHours(14), nextMonth.AddHours(15));
            Sync(settings, () => calendars.CalendarSync.Sync());
            lock (slices)
            {
                // Only the month whose checksum changed is sent; the other 38 match the checksums
                // kept on the device.
                Assert.Equal(new[] { $"acme/1001/{nextMonth:yyyy-MM}" }, slices.Keys);
            }

            AppHost.Start(home);
            settings = Resolve<ISettingsService>();
            // The 39 checksums were saved in the data folder and survive the restart.
            Assert.Equal(39, settings.InternalCalendarSlices.Count);
            // A sync before the settings page has listed the calendars lists them first: nothing changed, nothing fails.
            Sync(settings, () => Resolve<ICalendarSyncService>().Sync());
            Assert.Equal(DateTime.MinValue, settings.LastCalendarSyncFailDate);
        }

        [Fact]
        public void ExpensePortalGetsThePickedPdfInChunksAndOneTooLargeIsRefused()
        {
            using var server = AppHost.StartBackOffice();
            SignIn(server);
            Resolve<INavigationService>().SwitchTabTo("MyExpensesTab");
            // The portal page's web view is found under the name webViewContainer.
            var webview = (BaseWebView)AppHost.WaitForScreen<ExpenseNeoWebView>().FindByName<ContentView>("webViewContainer").Content;
            var scripts = new List<string>();
            // Collects every script the app runs in the page. It is locked because the event can
            // be raised away from the test's thread.
            webview.JavaScriptRequested += (sender, script) => { lock (scripts) scripts.Add(script); };
            var folder = Directory.CreateTempSubdirectory("gartedor").FullName;

            FilePicker.PickedFile = new FileResult(Path.Combine(folder, "large.pdf"));
            // 11 MB, or 11 534 336 bytes, is over the limit, so the app shows the size error and
            // tells the page the request was cancelled.
            File.WriteAllBytes(FilePicker.PickedFile.FullPath, new byte[11 * 1024 * 1024]);
            webview.SendCallback("requestFile", "Pdf");
            AppHost.TapDialog(Strings.MediaFile_MaxSize_Error_Message);
            AppHost.WaitUntil(() => { lock (scripts) return scripts.Contains("mobility.requestFileCanceled()"); });

            // 3 MB is 4 194 304 base64 characters: three chunks of at most 1 900 000.
            var data = new byte[3 * 1024 * 1024];
            // A fixed seed gives the same bytes on every run.
            new Random(7).NextBytes(data);
            FilePicker.PickedFile = new FileResult(Path.Combine(folder, "receipt.pdf"));
            File.WriteAllBytes(FilePicker.PickedFile.FullPath, data);
            webview.SendCallback("requestFile", "Pdf");
            const string completed = "mobility.requestFileCompleted(";
            var chunks = AppHost.WaitFor(() =>
            {
                lock (scripts)
                {
                    var sent = scripts.Where(s => s.StartsWith(completed)).ToList();
                    // Each script is the completion call with one JSON argument. The call's prefix
                    // and its last two characters are cut away before parsing, and null is
                    // returned until exactly three chunks have come.
                    return sent.Count == 3 ? sent.Select(s => JObject.Parse(s.Substring(completed.Length, s.Length - completed.Length - 2))).ToList() : null;
                }
            });
            // With 1 900 000 characters at most per chunk, the 4 194 304 characters give chunk 1
            // and chunk 2 of 1 900 000 each and chunk 3 of 394 304.
            Assert.Equal(new[] { 1, 2, 3 }, chunks.Select(c => (int)c["ChunkId"]));
            Assert.All(chunks, c => Assert.Equal(("receipt.pdf", "application/pdf", 3), ((string)c["FileName"], (string)c["ContentType"], (int)c["ChunksTotal"])));
            // In order, the chunks' data joins back into the file's full base64 text.
            Assert.Equal(Convert.ToBase64String(data), string.Concat(chunks.Select(c => (string)c["EncodedData"])));
            Directory.Delete(folder, true);
        }

        /// <summary>A row added to the device's calendar provider, as another app adds it; gives its id.</summary>
        static string Insert(Android.Net.Uri table, Action<ContentValues> fill)
        {
            var values = new ContentValues();
            fill(values);
            // The inserted row's URI ends with its new id, so the last path segment is taken, for
            // example "42" from ".../events/42".
            return Android.App.Application.Context.ContentResolver.Insert(table, values).ToString().Split('/').Last();
        }

        static void AddEvent(string calendarId, string title, DateTime start, DateTime end) => Insert(CalendarContract.Events.ContentUri, e =>
        {
            e.Put(CalendarContract.Events.InterfaceConsts.CalendarId, calendarId);
            e.Put(CalendarContract.Events.InterfaceConsts.Title, title);
            // DateTime.Today is local time, so DateTimeOffset adds the device's offset before
            // converting to Unix milliseconds.
            e.Put(CalendarContract.Events.InterfaceConsts.Dtstart, new DateTimeOffset(start).ToUnixTimeMilliseconds());
            e.Put(CalendarContract.Events.InterfaceConsts.Dtend, new DateTimeOffset(end).ToUnixTimeMilliseconds());
        });

        /// <summary>Starts a sync (the calendar's switch in the settings page starts one) and waits for it to end.</summary>
        static void Sync(ISettingsService settings, Action start)
        {
            // Taken before the sync starts, so that a sync ending straight away still counts as
            // this one.
            var started = DateTime.Now;
            start();
            // A success or a failure ends the wait, with 60 passed as the wait's limit.
            AppHost.WaitUntil(() => settings.LastCalendarSyncDate >= started || settings.LastCalendarSyncFailDate >= started, 60);
        }
    }
}
