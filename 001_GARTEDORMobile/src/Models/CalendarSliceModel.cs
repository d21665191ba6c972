using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace GARTEDOR.Mobile.Models
{
    /// <summary>
    /// One month of the device's calendars, keyed by its month, as sent to and listed by the server.
    /// </summary>
    public class CalendarSliceModel
    {
        public string Key { get; set; }
        public string CheckSum { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public IList<CalendarEventModel> Payload { get; set; }

        /// <summary>
        /// Set once the server has taken the slice.
        /// </summary>
        [JsonIgnore]
        public bool IsSynchronized { get; set; }

        /// <summary>
        /// Sets the key from the month and the checksum from the device, the dates and the events,
        /// so the same month sent from another device differs.
        /// </summary>
        public void CheckSumForDevice(string deviceId)
        {
            Key = StartDate.ToString("yyyy-MM", CultureInfo.InvariantCulture);
            CheckSum = App.Encryption.GetMD5Hash(deviceId + JsonConvert.SerializeObject(new { StartDate, EndDate, Payload }), false);
        }

        /// <summary>
        /// Slices are equal when their key and checksum are.
        /// </summary>
        public class Comparer : IEqualityComparer<CalendarSliceModel>
        {
            public bool Equals(CalendarSliceModel x, CalendarSliceModel y) => x.Key == y.Key && x.CheckSum == y.CheckSum;

            public int GetHashCode(CalendarSliceModel obj) => HashCode.Combine(obj.Key, obj.CheckSum);
        }
    }
}
