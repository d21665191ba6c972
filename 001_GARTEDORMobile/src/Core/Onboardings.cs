/*
 * Onboarding kinds; Generic is 0 and thus the default value.
 */
namespace GARTEDOR.Mobile.Core
{
    public enum Onboardings
    {
        Generic,
        Detailed,
        Biometrics
    }
}
