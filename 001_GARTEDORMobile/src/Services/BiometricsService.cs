/*
 * Wraps the fingerprint plugin's single shared sensor for the app. AuthenticateAsync can first
 * record the prompt reason, a failed-attempt message and a biometric sleep reason on static App
 * state, then builds the dialog configuration and awaits the sensor. The other methods pass
 * straight through to the sensor.
 */
using Autofac;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
	public class BiometricsService : IBiometricsService
    {
        private static readonly IFingerprint sensor = CrossFingerprint.Current;
        /// <summary>
        /// Resolved from the container on each access rather than held in a field.
        /// </summary>
        private ISettingsService settigs => App.Container.Resolve<ISettingsService>();
        public async Task<FingerprintAuthenticationResult> AuthenticateAsync(string reason, bool configureApp = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (configureApp)
            {
                App.BiometricReason = reason;
                App.BiometricAteemptFailedMessage = Resources.Resource.Biometric_Android_FailedAttempt_Message;
                App.SleepReason = Core.AppSleepReasons.Biometric;
            }

            // The dialog title stays empty except on Android, where it comes from settings; if the
            // settings service resolves to null there, the title is null.
            string fingerName = string.Empty;
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                fingerName = settigs?.AvailableBiometricTypeFormated;
            }

            var dialogConfig = new AuthenticationRequestConfiguration(fingerName, reason);
            return await sensor.AuthenticateAsync(dialogConfig, cancellationToken);
        }

        public async Task<AuthenticationType> GetAuthenticationTypeAsync()
        {
            return await sensor.GetAuthenticationTypeAsync();
        }

        public async Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false)
        {
            return await sensor.GetAvailabilityAsync(allowAlternativeAuthentication);
        }

        public async Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
        {
            return await sensor.IsAvailableAsync(allowAlternativeAuthentication);
        }
    }
}
