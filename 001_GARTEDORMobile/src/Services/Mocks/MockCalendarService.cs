/*
 * Stands in for the calendar service: every ICalendarService member throws NotSupportedException,
 * so any code that tries to read calendars or events through this implementation fails at once
 * instead of getting data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using GARTEDOR.Mobile.Models;
namespace GARTEDOR.Mobile.Services.Mocks {
    public class MockCalendarService : ICalendarService {
        public MockCalendarService()
        {
        }

        public Task<IList<CalendarModel>> GetCalendarsAsync()
        {
            throw new NotSupportedException();
        }

        public Task<IList<CalendarModel>> GetCalendarsAsync(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The event overloads, with or without a token, are not async, so they throw at the call
        /// itself rather than returning a faulted task.
        /// </summary>
        public Task<IList<CalendarModel.EventModel>> GetEventsForCalendarAsync(CalendarModel calendar, DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        public Task<IList<CalendarModel.EventModel>> GetEventsForCalendarAsync(CalendarModel calendar, DateTime startDate, DateTime endDate, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }
    }
}
