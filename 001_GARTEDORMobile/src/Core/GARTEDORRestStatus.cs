namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// Outcome of a call to the back office.
    /// </summary>
    public enum GARTEDORRestStatus
    {
        Ok,
        Error,
        NoConnection,
        Forbidden,
        Gone,
        Unavailable
    }
}
