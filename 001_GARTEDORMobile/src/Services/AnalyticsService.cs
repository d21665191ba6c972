/*
 * Wraps an IAmplitude instance resolved from the app container, configures it from a model and
 * forwards events to it.
 */
using System.Reactive.Linq;
using Autofac;
using GARTEDOR.Mobile.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Services {
    public class AnalyticsService : IAnalyticsService {
        private IAmplitude analyticsInstance = App.Container.Resolve<IAmplitude>();

        private bool optOut;

        public void ConfigureAnalytics(AnalyticsConfigModel config) {
            // A null config or an empty key leaves the SDK uninitialised and opted out.
            if (config == null || string.IsNullOrEmpty(config.Key)) {
                this.optOut = true;
            } else {
                this.analyticsInstance.Initialize(config.Key, null);
                // When Enabled is false the SDK is still initialised, but opted out, so it logs no
                // event.
                this.optOut = !config.Enabled;
            }
            this.analyticsInstance.OptOut = this.optOut;
        }

        public void LogEvent(string eventType, object properties = null)
            => this.analyticsInstance?.LogEvent(eventType, properties);

        /// <summary>
        /// Stays opted out until ConfigureAnalytics is called again with an enabled config.
        /// </summary>
        public void EndService() => this.analyticsInstance.OptOut = this.optOut = true;
    }
}
