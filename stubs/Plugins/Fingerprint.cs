// Stand-in for Plugin.Fingerprint: the device's biometric sensor; its kind, enrolment and the user's answer at the prompt are set by the host.
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public enum AuthenticationType
    {
        None,
        Fingerprint,
        Face
    }

    public enum FingerprintAvailability
    {
        Available,
        NoSensor,
        NoFingerprint,
        NoFace
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Succeeded,
        Failed,
        Canceled,
        FallbackRequested,
        TooManyAttempts,
        NotAvailable
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }

        public string Reason { get; }
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }

        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
    }

    public interface IFingerprint
    {
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
        Task<AuthenticationType> GetAuthenticationTypeAsync();
        Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false);
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
    }
}

namespace Plugin.Fingerprint
{
    public class FingerprintImplementation : IFingerprint
    {
        /// <summary>Host hook: the sensor the device has (None: no sensor).</summary>
        public AuthenticationType SensorType { get; set; } = AuthenticationType.Fingerprint;

        /// <summary>Host hook: whether a finger or face is enrolled.</summary>
        public bool IsEnrolled { get; set; } = true;

        /// <summary>Host hook: what the user does at the prompt.</summary>
        public FingerprintAuthenticationResultStatus Outcome { get; set; } = FingerprintAuthenticationResultStatus.Succeeded;

        /// <summary>The last prompt shown.</summary>
        public AuthenticationRequestConfiguration Prompt { get; private set; }

        /// <summary>
        /// No dialog is shown here: the result is the host's Outcome at once, or Canceled if the
        /// token is already cancelled. The plugin shows the platform's biometric prompt and waits
        /// for the user.
        /// </summary>
        public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
        {
            if (!await IsAvailableAsync())
                return new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.NotAvailable };

            Prompt = authRequestConfig;
            return new FingerprintAuthenticationResult
            {
                Status = cancellationToken.IsCancellationRequested ? FingerprintAuthenticationResultStatus.Canceled : Outcome
            };
        }

        public Task<AuthenticationType> GetAuthenticationTypeAsync() => Task.FromResult(SensorType);

        /// <summary>
        /// allowAlternativeAuthentication is ignored here; in the plugin, true lets a device PIN or
        /// pattern make authentication count as available.
        /// </summary>
        public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false) =>
            Task.FromResult(SensorType == AuthenticationType.None ? FingerprintAvailability.NoSensor
                : IsEnrolled ? FingerprintAvailability.Available
                : SensorType == AuthenticationType.Face ? FingerprintAvailability.NoFace : FingerprintAvailability.NoFingerprint);

        public async Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) =>
            await GetAvailabilityAsync(allowAlternativeAuthentication) == FingerprintAvailability.Available;
    }

    public static class CrossFingerprint
    {
        public static FingerprintImplementation Current { get; } = new FingerprintImplementation();
    }
}
