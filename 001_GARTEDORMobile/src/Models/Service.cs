/*
 * One service of a trip, stored through SQLite with its type kept as a string. TypeEnum is marked
 * Ignore, so only Type is stored.
 */
using System;
using GARTEDOR.Mobile.Core;
using SQLite;

namespace GARTEDOR.Mobile.Models
{
    public class Service
    {
        public int Id { get; set; }
        public string Type { get; set; }
        [Ignore]
        public ServiceType TypeEnum
        {
            get
            {
                var result = ServiceType.Unknown;
                // Any exception from parsing is logged, and the value falls back to
                // ServiceType.Unknown.
                try { result = Type.ParseEnum<ServiceType>(); }
                catch (Exception ex)
                {
                    App.LogNativeError("TripModel.Service.ServiceType", ex);
                    result = ServiceType.Unknown;
                }

                return result;
            }
        }
        public ServiceLocation EndLocation { get; set; }
    }
}
