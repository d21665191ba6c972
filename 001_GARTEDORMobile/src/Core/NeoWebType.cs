namespace GARTEDOR.Mobile.Core
{
    public enum NeoWebType
    {
        // First, so a web view model never given a type (OpenUrlWebViewModel) loads the TargetUri its caller set.
        Supervisor,
        Booking,
        MyTrips,
        AutoExpense,
        Expense
    }
}
