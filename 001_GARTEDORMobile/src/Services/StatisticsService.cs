using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Timer = GARTEDOR.Mobile.Core.Timer;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Records how long each screen stays on screen and the exceptions met, in the data
    /// repository, and sends them to the server at most every SEND_ERROR_METRICS_DELAY.
    /// </summary>
    public class StatisticsService : IStatisticsService
    {
        private static readonly TimeSpan SendDelay = TimeSpan.FromMilliseconds(Constants.SEND_ERROR_METRICS_DELAY);

        /// <summary>
        /// Resolved on use: the REST clients resolve this service while they are built.
        /// </summary>
        private ISettingsService Settings => App.Container.Resolve<ISettingsService>();
        private IRestClientService Client => App.Container.Resolve<IRestClientService>();

        private readonly Dictionary<string, DateTime> appearances = new Dictionary<string, DateTime>();
        private readonly Timer sendTimer;
        private int sending;

        public StatisticsService()
        {
            sendTimer = new Timer(SendDelay, () => _ = SendIfDue());
        }

        public Task RecordAppearing(string tag)
        {
            lock (appearances)
            {
                appearances[tag] = DateTime.Now;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds the time since the screen appeared to its metric; nothing for a screen not seen
        /// appearing.
        /// </summary>
        public Task RecordDisappearing(string tag)
        {
            DateTime appeared;
            lock (appearances)
            {
                if (!appearances.Remove(tag, out appeared))
                {
                    return Task.CompletedTask;
                }
            }
            var elapsedSeconds = (DateTime.Now - appeared).TotalSeconds;
            return Task.Run(() => Settings.DataRepo.InsertOrUpdateStatisticMetric(tag, elapsedSeconds));
        }

        /// <summary>
        /// With send false the exception is only logged, not queued for the server.
        /// </summary>
        public void RecordException(string tag, Exception ex, bool send = true)
        {
            if (send)
            {
                Settings.DataRepo.InsertOrUpdateError(tag, ex);
            }
            else
            {
                App.Logger.Error(tag, ex);
            }
        }

        /// <summary>
        /// Sends at once if the last sending is older than the delay, then checks again at every
        /// delay.
        /// </summary>
        public void Start()
        {
            _ = SendIfDue();
            sendTimer.Start();
        }

        public void Suspend()
        {
            sendTimer.Stop();
        }

        public void Reset()
        {
            sendTimer.Stop();
            lock (appearances)
            {
                appearances.Clear();
            }
        }

        /// <summary>
        /// The date moves only once the server has taken what was sent, so an attempt that sends
        /// nothing or fails (before the sign-in) leaves the next one due; an overlapping call
        /// sends nothing. What the server does not take stays stored for the next time.
        /// </summary>
        private async Task SendIfDue()
        {
            if (DateTime.Now - Settings.LastStatsSentDate < SendDelay || Interlocked.Exchange(ref sending, 1) == 1)
            {
                return;
            }
            try
            {
                var repository = Settings.DataRepo;
                var errorData = repository.ErrorMetricData;
                var metricData = repository.StatisticMetricData;
                var errorsTaken = await Send(errorData, errors => Client.SendErrorMetric(Stamp(new ErrorMetricModel { Errors = errors })), repository.DeleteErrors);
                var metricsTaken = await Send(metricData, metrics => Client.SendStatisticMetric(Stamp(new StatisticMetricModel { Metrics = metrics })), repository.DeleteStatisticMetrics);
                if (errorData.Count + metricData.Count > 0 && errorsTaken && metricsTaken)
                {
                    Settings.LastStatsSentDate = DateTime.Now;
                }
            }
            finally
            {
                sending = 0;
            }
        }

        private static async Task<bool> Send<T>(List<T> items, Func<List<T>, Task<RestResponseModel<bool>>> send, Action<IList<T>> delete)
        {
            var taken = items.Count == 0 || (await send(items)).Status == GARTEDORRestStatus.Ok;
            if (items.Count > 0 && taken)
            {
                delete(items);
            }
            return taken;
        }

        private T Stamp<T>(T metric) where T : BaseMetricModel
        {
            var settings = Settings;
            metric.AppName = AppInfo.PackageName;
            metric.AppVersion = settings.Version;
            metric.Platform = Device.RuntimePlatform;
            metric.PlatformVersion = settings.DeviceInfo.OperatingSystem;
            metric.Device = settings.DeviceInfo.Model;
            metric.Guid = settings.GUID;
            return metric;
        }
    }
}
