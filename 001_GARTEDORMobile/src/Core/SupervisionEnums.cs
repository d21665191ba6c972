/*
 * Declares five enums whose first members are explicitly 0, so a default-initialized value reads
 * as NotSet, Normal, Trip, TRIP_GDS_READY or SUPERVISION_DRAFT.
 */
namespace GARTEDOR.Mobile.Core
{
    public enum Status
    {
        NotSet = 0,
        Pendining,
        InProgress,
        Success,
        Error
    }

    public enum SupervisionStatus
    {
        Normal = 0,
        ReadyToBeApproved,
        ReadyToBeRejected,
        Pending,
        SentApproved,
        SentRejected,
        Error
    }

    public enum SupervisionType
    {
        Trip = 0,
        ExpenseReport,
        CashAdvance
    }

    public enum TripStatus
    {
        /// <summary>
        /// Later members count up in declaration order: TRIP_GDS_BOOKED is 1 and TRIP_GDS_TRAVELED
        /// is 3.
        /// </summary>
        TRIP_GDS_READY = 0,
        TRIP_GDS_BOOKED,
        TRIP_GDS_SERVICED,
        TRIP_GDS_TRAVELED
    }

    public enum TripSupervisionStatus
    {
        SUPERVISION_DRAFT = 0,
        SUPERVISION_REQUESTED,
        SUPERVISION_APPROVED
    }
}
