namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// Why the app is about to sleep; None is an ordinary suspend.
    /// </summary>
    public enum AppSleepReasons
    {
        None = 0,
        Biometric
    }
}
