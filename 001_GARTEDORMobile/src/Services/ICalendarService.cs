/*
 * Reads calendars as CalendarModel lists and their events as CalendarModel.EventModel lists within
 * a startDate to endDate range; each query has a second overload that adds a CancellationToken.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GARTEDOR.Mobile.Models;

namespace GARTEDOR.Mobile.Services
{
    public interface ICalendarService
    {
        Task<IList<CalendarModel>> GetCalendarsAsync();
        Task<IList<CalendarModel>> GetCalendarsAsync(CancellationToken cancellationToken);
        Task<IList<CalendarModel.EventModel>> GetEventsForCalendarAsync(CalendarModel calendar, DateTime startDate, DateTime endDate);
        Task<IList<CalendarModel.EventModel>> GetEventsForCalendarAsync(CalendarModel calendar, DateTime startDate, DateTime endDate, CancellationToken cancellationToken);
    }
}
