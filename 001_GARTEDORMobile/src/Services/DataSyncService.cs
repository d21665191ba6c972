namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// The background sending of the queued error and usage metrics: stopped while the server is
    /// in maintenance and around a reset.
    /// </summary>
    public class DataSyncService : IDataSyncService
    {
        private readonly IStatisticsService statistics;

        public DataSyncService(IStatisticsService statisticsService)
        {
            statistics = statisticsService;
        }

        public void Start() => statistics.Start();

        public void Stop() => statistics.Suspend();
    }
}
