using System;
using System.Collections.Generic;
using GARTEDOR.Mobile.Core;
using Newtonsoft.Json;

namespace GARTEDOR.Mobile.Models
{
    /// <summary>
    /// An event sent in a calendar slice. OrgStartTime and OrgEndTime are the times on the device;
    /// StartTime and EndTime those of the block sent.
    /// </summary>
    public class CalendarEventModel
    {
        [JsonIgnore]
        public DateTime OrgStartTime { get; set; }
        [JsonIgnore]
        public DateTime OrgEndTime { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Title { get; set; }
        public string Location { get; set; }

        /// <summary>
        /// The event cut into blocks of CALENDAR_HOUR_ROUNDING hours aligned on the day, from the
        /// block holding its start to the one holding its end: 9:30-12:15 gives 8-10, 10-12, 12-14.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<CalendarEventModel> SplitEvents
        {
            get
            {
                var block = TimeSpan.FromHours(Constants.CALENDAR_HOUR_ROUNDING);
                var start = new DateTime(OrgStartTime.Ticks - OrgStartTime.TimeOfDay.Ticks % block.Ticks, OrgStartTime.Kind);
                for (var blockStart = start; blockStart < OrgEndTime; blockStart += block)
                {
                    yield return new CalendarEventModel { StartTime = blockStart, EndTime = blockStart + block, Title = Title, Location = Location };
                }
            }
        }

        /// <summary>
        /// Events are equal when their times, title and location are.
        /// </summary>
        public class Comparer : IEqualityComparer<CalendarEventModel>
        {
            public bool Equals(CalendarEventModel x, CalendarEventModel y) =>
                x.StartTime == y.StartTime && x.EndTime == y.EndTime && x.Title == y.Title && x.Location == y.Location;

            public int GetHashCode(CalendarEventModel obj) => HashCode.Combine(obj.StartTime, obj.EndTime, obj.Title, obj.Location);
        }
    }
}
