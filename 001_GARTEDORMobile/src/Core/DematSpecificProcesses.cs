namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// None is 0, the value given for missing or unknown text.
    /// </summary>
    public enum DematSpecificProcesses
    {
        None = 0,
        Disabled,
        Spain
    }
}
