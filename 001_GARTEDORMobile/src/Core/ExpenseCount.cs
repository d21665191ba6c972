/*
 * Expense count kinds; declared order gives Box 0, ReportsDraft 1.
 */
namespace GARTEDOR.Mobile.Core
{
    public enum ExpenseCount
    {
        Box,
        ReportsDraft
    }
}
