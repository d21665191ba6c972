/*
 * Analytics facade configured from an AnalyticsConfigModel; its LogEvent, unlike the one on
 * IAmplitude, has no outOfSession flag.
 */
using GARTEDOR.Mobile.Models;

namespace GARTEDOR.Mobile.Services
{
    public interface IAnalyticsService
    {
        void ConfigureAnalytics(AnalyticsConfigModel config);
        void LogEvent(string eventType, object properties = null);
        void EndService();
    }
}
