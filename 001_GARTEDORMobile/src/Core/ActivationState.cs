namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// Stored as its number; NotSet is 0, the value of a missing setting.
    /// </summary>
    public enum ActivationState
    {
        NotSet = 0,
        NotActivated,
        Activated,
        Completed
    }
}
