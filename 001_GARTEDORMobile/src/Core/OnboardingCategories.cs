/*
 * Onboarding categories, numbered 0 to 2 in declared order.
 */
namespace GARTEDOR.Mobile.Core
{
    public enum OnboardingCategories
    {
        Expense,
        Travel,
        Approval
    }
}
