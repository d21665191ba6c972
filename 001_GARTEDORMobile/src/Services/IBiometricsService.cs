/*
 * Biometric checks expressed in Plugin.Fingerprint types: AuthenticateAsync yields a
 * FingerprintAuthenticationResult and takes an optional CancellationToken, while availability
 * comes back either as a FingerprintAvailability or as a bool, with allowAlternativeAuthentication
 * off by default.
 */
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

namespace GARTEDOR.Mobile.Services
{
    public interface IBiometricsService
    {
        Task<FingerprintAuthenticationResult> AuthenticateAsync(string reason, bool configureApp = false, CancellationToken cancellationToken = default(CancellationToken));
        Task<AuthenticationType> GetAuthenticationTypeAsync();
        Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false);
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
    }
}
