/*
 * Two states: Travel, which is 0 and the default, then Expense as 1.
 */
namespace GARTEDOR.Mobile.Core
{
	public enum SupervisionWebViewStates
	{
        Travel = 0,
        Expense
    }
}
