/*
 * Describes a trip query for one user: a start and end date, their yyyy-MM-dd string forms, and
 * lists of trip and supervision statuses, each with defaults kept by the parameterless
 * constructor.
 */
using System;
using System.Collections.Generic;
using GARTEDOR.Mobile.Core;

namespace GARTEDOR.Mobile.Models.Requests
{
    public class TripRequest
    {
        public string UserId;
        /// <summary>
        /// The defaults span three months before today to one year after, taken from DateTime.Today
        /// when the object is built, so both fall at midnight.
        /// </summary>
        public DateTime StartDate { get; set; } = DateTime.Today.AddMonths(-3);
        public DateTime EndDate { get; set; } = DateTime.Today.AddYears(1);

        /* Date elements must be YYYY-MM-DD */
        public string StartDateFormat => String.Format("{0:yyyy-MM-dd}", StartDate);
        public string EndDateFormat => String.Format("{0:yyyy-MM-dd}", EndDate);

        public List<TripStatus> TripStatusList { get; set; } = new List<TripStatus>
        {
             TripStatus.TRIP_GDS_READY,
             TripStatus.TRIP_GDS_BOOKED,
             TripStatus.TRIP_GDS_SERVICED,
             TripStatus.TRIP_GDS_TRAVELED
        };

        public List<TripSupervisionStatus> SupervisionStatusList { get; set; } = new List<TripSupervisionStatus>
        {
            TripSupervisionStatus.SUPERVISION_DRAFT,
            TripSupervisionStatus.SUPERVISION_REQUESTED,
            TripSupervisionStatus.SUPERVISION_APPROVED
        };
        
        /// <summary>
        /// The status lists passed in replace the defaults outright, so a null argument leaves that
        /// list null.
        /// </summary>
        public TripRequest(string userId, DateTime startDate, DateTime endDate, List<TripStatus> tripStatusList, List<TripSupervisionStatus> supervisionStatusList)
        {
            UserId = userId;
            StartDate = startDate;
            EndDate = endDate;
            TripStatusList = tripStatusList;
            SupervisionStatusList = supervisionStatusList;
        }

        /// <summary>
        /// Keeps every initializer default and leaves UserId null.
        /// </summary>
        public TripRequest()
        {

        }
    }
}
