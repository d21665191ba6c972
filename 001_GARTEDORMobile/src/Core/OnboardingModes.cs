namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// FirstRun, the default, is the tour after activation; Settings is a replay.
    /// </summary>
    public enum OnboardingModes
    {
        FirstRun = 0,
        Settings
    }
}
