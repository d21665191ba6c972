namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Marks the Refit interfaces of the back office.
    /// </summary>
    public interface IKDSApi
    {
    }
}
