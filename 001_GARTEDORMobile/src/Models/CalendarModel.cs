using System;

namespace GARTEDOR.Mobile.Models
{
    /// <summary>
    /// A calendar of the device.
    /// </summary>
    public class CalendarModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string AccountName { get; set; }
        public string AccountType { get; set; }

        /// <summary>
        /// An event of a device calendar.
        /// </summary>
        public class EventModel
        {
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
            public string Title { get; set; }
            public string Location { get; set; }
        }
    }
}
