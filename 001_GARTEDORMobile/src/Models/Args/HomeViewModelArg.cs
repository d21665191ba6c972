/*
 * Holds two public flags, HasTravel and HasExpense, both set once by the constructor.
 */
namespace GARTEDOR.Mobile.Models.Args
{
    public class HomeViewModelArg
    {
        public bool HasTravel;
        public bool HasExpense;

        public HomeViewModelArg(bool hasTravel, bool hasExpense)
        {
            HasTravel = hasTravel;
            HasExpense = hasExpense;
        }
    }
}
