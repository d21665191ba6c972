/*
 * Declares a client-origin enum with fixed values 0 to 2 and an analytics interface whose Offline
 * flag is write-only and whose Initialize takes an apiKey, with userId optional.
 */
namespace GARTEDOR.Mobile.Services
{
    public enum ClientOriginHeaderType
    {
        General = 0,
        Expense = 1,
        Travel = 2
    }

    public interface IAmplitude
    {
        string UserId { get; set; }
        string DeviceId { get; set; }
        bool OptOut { get; set; }
        bool Offline { set; }
        void Initialize(string apiKey, string userId = null);
        void LogEvent(string eventType, object properties = null, bool outOfSession = false);
        void UploadEvents();
        void PrintEventsCount();
        long SessionId { get; }
    }
}
