/*
 * Reads the device's calendars, and the event occurrences in a date range, from Android's calendar
 * provider. Each query runs on a thread-pool task and walks a content-resolver cursor.
 * GetCalendarsAsync lists every calendar row. GetEventsForCalendarAsync queries the Instances
 * table for the range and keeps only the rows whose calendar id matches, converting between
 * DateTime and Unix milliseconds with the two helpers at the end. The overloads without a token
 * pass CancellationToken.None. With a token, cancellation is checked before each row is read, so a
 * cancelled read throws OperationCanceledException instead of returning a partial list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Provider;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Services;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(CalendarService))]

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Reads the device's calendars and their events from Android's calendar provider.
    /// </summary>
    public class CalendarService : ICalendarService
    {
        public static void Initialize() => Xamarin.Forms.DependencyService.Register<ICalendarService, CalendarService>();

        public Task<IList<CalendarModel>> GetCalendarsAsync() => GetCalendarsAsync(CancellationToken.None);

        public Task<IList<CalendarModel>> GetCalendarsAsync(CancellationToken cancellationToken) => Task.Run<IList<CalendarModel>>(() =>
        {
            // The order of these columns fixes the cursor indexes 0 to 3 read below; reordering it
            // would put values into the wrong model fields.
            string[] projection = { CalendarContract.Calendars.InterfaceConsts.Id, CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName,
                CalendarContract.Calendars.InterfaceConsts.AccountName, CalendarContract.Calendars.InterfaceConsts.AccountType };
            var calendars = new List<CalendarModel>();
            // With no selection, arguments or sort order, this returns every calendar the provider
            // exposes, in the provider's order.
            using (var cursor = Application.Context.ContentResolver.Query(CalendarContract.Calendars.ContentUri, projection, null, null, null))
            {
                while (cursor.MoveToNext())
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    calendars.Add(new CalendarModel { Id = cursor.GetString(0), Name = cursor.GetString(1), AccountName = cursor.GetString(2), AccountType = cursor.GetString(3) });
                }
            }
            return calendars;
        }, cancellationToken);

        public Task<IList<CalendarModel.EventModel>> GetEventsForCalendarAsync(CalendarModel calendar, DateTime startDate, DateTime endDate) =>
            GetEventsForCalendarAsync(calendar, startDate, endDate, CancellationToken.None);

        /// <summary>
        /// The occurrences of the calendar's events that overlap the range, in local time.
        /// </summary>
        public Task<IList<CalendarModel.EventModel>> GetEventsForCalendarAsync(CalendarModel calendar, DateTime startDate, DateTime endDate, CancellationToken cancellationToken) => Task.Run<IList<CalendarModel.EventModel>>(() =>
        {
            // The indexes 0 to 4 read below follow this order; Begin and End are the occurrence's
            // bounds in UTC milliseconds since the Unix epoch.
            string[] projection = { CalendarContract.Events.InterfaceConsts.CalendarId, CalendarContract.Instances.Begin, CalendarContract.Instances.End,
                CalendarContract.Events.InterfaceConsts.Title, CalendarContract.Events.InterfaceConsts.EventLocation };
            var events = new List<CalendarModel.EventModel>();
            // Instances.Query returns one row per occurrence that overlaps the range, with
            // recurring events expanded, across all calendars.
            using (var cursor = CalendarContract.Instances.Query(Application.Context.ContentResolver, projection, ToMilliseconds(startDate), ToMilliseconds(endDate)))
            {
                while (cursor.MoveToNext())
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Filtering happens here rather than in the query, so rows of other calendars
                    // are read and dropped. Ids compare as strings, so calendar.Id must be the
                    // text form that GetCalendarsAsync read.
                    if (cursor.GetString(0) == calendar.Id)
                    {
                        events.Add(new CalendarModel.EventModel
                        {
                            StartTime = FromMilliseconds(cursor.GetLong(1)),
                            EndTime = FromMilliseconds(cursor.GetLong(2)),
                            Title = cursor.GetString(3),
                            Location = cursor.GetString(4),
                        });
                    }
                }
            }
            return events;
        }, cancellationToken);

        /// <summary>
        /// ToUniversalTime treats Local and Unspecified kinds as local time. For example, the Unix
        /// epoch's instant written as 02:00 local time in a UTC+2 zone gives 0.
        /// </summary>
        static long ToMilliseconds(DateTime date) => new DateTimeOffset(date.ToUniversalTime()).ToUnixTimeMilliseconds();

        /// <summary>
        /// The inverse conversion: provider milliseconds become a DateTime of kind Local, in the
        /// device's current time zone.
        /// </summary>
        static DateTime FromMilliseconds(long milliseconds) => DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime;
    }
}
