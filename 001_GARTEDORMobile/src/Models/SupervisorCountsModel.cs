/*
 * Holds supervisor trip and expense-report counts, and pairs one count with its supervision type
 * to yield a localized label and a flag for whether anything is pending.
 */
using GARTEDOR.Mobile.Core;
using PropertyChanged;

namespace GARTEDOR.Mobile.Models
{
    [AddINotifyPropertyChangedInterface]
    public class SupervisorCountsModel
    {
        public int SupervisionTrips { get; set; }
        public int SupervisionExpenseReports { get; set; }
    }

    [AddINotifyPropertyChangedInterface]
    public class SupervisionPendingItemModel
    {
        public int Count { get; set; }
        public SupervisionType Type { get; set; }

        public string Label
        {
            get
            {
                switch (Type)
                {
                    case SupervisionType.Trip:
                        return Resources.Resource.PendingItem_Trip_Title;
                    case SupervisionType.ExpenseReport:
                        return Resources.Resource.Label_Supervisor_ExpenseReports;
                }

                // Any type other than Trip or ExpenseReport gets an empty label instead of an
                // exception.
                return string.Empty;
            }
        }

        /// <summary>
        /// False for zero or negative counts.
        /// </summary>
        public bool IsAvailable => Count > 0;
    }
}
