/*
 * Duration sent in an activation request; OneMonth, its only member, is 0.
 */
namespace GARTEDOR.Mobile.Core
{
    public enum ActivationDurations
    {
        OneMonth
    }
}
