/*
 * Home menu item kinds, numbered 0 to 3 in declared order.
 */
namespace GARTEDOR.Mobile.Core
{
    public enum HomePageMenuItemType
    {
        Expense_Receipt_Scan,
        Expense_Receipt,
        Expense_Report,
        Travel_Trip
    }
}
