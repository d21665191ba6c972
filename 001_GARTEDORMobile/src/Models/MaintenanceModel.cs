using System;

namespace GARTEDOR.Mobile.Models
{
    /// <summary>
    /// The "maintenance" object of GET /maintenance.
    /// </summary>
    public class MaintenanceModel
    {
        public DateTime EndDate { get; set; }
    }
}
