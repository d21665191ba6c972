namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// Stored as its number; NotSet is 0, the value of a missing setting.
    /// </summary>
    public enum AccountSyncState
    {
        NotSet = 0,
        ConfigLoading,
        ConfigLoaded,
        ConfigLoadingFailed,
        NoConnection
    }
}
