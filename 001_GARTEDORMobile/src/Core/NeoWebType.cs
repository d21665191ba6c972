namespace GARTEDOR.Mobile.Core
{
    public enum NeoWebType
    {
        Booking,
        Supervisor,
        MyTrips,
        AutoExpense,
        Expense
    }
}
