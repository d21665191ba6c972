namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Tags the crash reports of this install with the user and custom keys.
    /// </summary>
    public interface ICrashlyticsService
    {
        void SetUserId(string id);
        void SetCustomKey(string key, string value);
    }
}
