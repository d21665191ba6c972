using System;
using System.Linq;
using Autofac;
using GARTEDOR.Mobile.Core;
using Polly;
using System.Threading.Tasks;
using GARTEDOR.Mobile.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Essentials;
using Newtonsoft.Json.Linq;
using System.Net.Http;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Key-value store whose values may be encrypted with EncryptionPassword when
    /// ShouldUseEncryption is set.
    /// </summary>
    public interface ISettings
    {

        /// <summary>
        /// All the available keys and values.
        /// </summary>
        ISettingsDictionary All { get; }

        /// <summary>
        /// Gets or sets whether the dictionary should use encryption or not
        /// </summary>
        bool ShouldUseEncryption { get; set; }

        /// <summary>
        /// Gets or sets the encryption password.
        /// </summary>
        string EncryptionPassword { get; set; }

        /// <summary>
        /// Returns the value corresponding to the given key, or default string as specified.
        /// </summary>
        string Get(string key, string defaultValue = null);

        /// <summary>
        /// Sets the key to the given value.
        /// </summary>
        void Set(string key, string value);

        /// <summary>
        /// Removes the given key and associated value if found.
        /// </summary>
        void Remove(string key);

        /// <summary>
        /// Clears this instance.
        /// </summary>
        void Clear();

        /// <summary>
        /// Resync takes no key, so it acts on the whole store.
        /// </summary>
        void Resync();

        /// <summary>
        /// Contains reports whether a key exists, whatever value it holds.
        /// </summary>
        bool Contains(string key);
    }

    /// <summary>
    /// Settings service.
    /// </summary>
    public interface ISettingsService : INotifyPropertyChanged
    {
        /// <summary>
        /// Settable list, so callers can replace the whole image data set at once.
        /// </summary>
        List<TripImageDataModel> TripImagesData { get; set; }

        bool SkipDematHint { get; set; }

        /// <summary>
        /// Gets the app analytics logging service.
        /// </summary>
        IAnalyticsService Analytics { get; }

        /// <summary>
        /// Value signaling whether SSO was used to login into the app or not
        /// </summary>
        bool UsesSSO { get; set; }

        /// <summary>
        /// Gets or sets whether we want to show the welcome popup.
        /// </summary>
        bool ShowWelcomeMessage { get; set; }

        /// <summary>
        /// AccountSyncState is settable alongside AppSyncing.
        /// </summary>
        AccountSyncState SyncState { get; set; }

        /// <summary>
        /// Gets the data repository which tracks things like queued up stats and errors
        /// </summary>
        IDataRepository DataRepo { get; set; }

        /// <summary>
        /// Gets the service to get the device information.
        /// </summary>
        IDeviceInfo DeviceInfo { get; }

        /// <summary>
        /// The app version from nuget package
        /// </summary>
        string Version { get; }

        /// <summary>
        /// The active BaseURI we are using
        /// </summary>
        Uri BaseURI { get; }

        /// <summary>
        /// The unique client id for this user/device
        /// </summary>
        string ClientID { get; set; }

        /// <summary>
        /// The activation token that enables us to fetch the users real access token
        /// </summary>
        TokenModel ActivationToken { get; set; }

        /// <summary>
        /// The mobile push notification token to enable a server to contact us on this device
        /// </summary>
        string FirebaseToken { get; set; }

        /// <summary>
        /// Both plain values and hashes are exposed. GetPassInUse and GetPassHashInUse return the
        /// ones currently in effect.
        /// </summary>
        string Password { get; set; }

        string Pin { get; set; }

        string PasswordHash { get; set; }

        string PinHash { get; set; }

        /// <summary>
        /// The number of times the user attempted to login with the wrong password.
        /// </summary>
        int WrongPasswordTries { get; set; }

        /// <summary>
        /// A flag to signal whether or not the user is authenticated.
        /// </summary>
        bool IsAuthenticated { get; set; }

        /// <summary>
        /// Both calendar dictionaries are string-keyed and replaced as a whole through the setter.
        /// </summary>
        Dictionary<string, bool> InternalCalendarsSetting { get; set; }

        Dictionary<string, string> InternalCalendarSlices { get; set; }

        /// <summary>
        /// Success and failure of calendar sync are tracked as separate dates.
        /// </summary>
        DateTime LastCalendarSyncDate { get; set; }

        DateTime LastCalendarSyncFailDate { get; set; }

        DateTime LastStatsSentDate { get; set; }

        /// <summary>
        /// The last time we synced our app data up to the server
        /// </summary>
        DateTime LastAppSyncDate { get; set; }

        /// <summary>
        /// The last time we got a geolocation code for e-receipts.
        /// </summary>
        DateTime LastGeolocationDate { get; set; }

        /// <summary>
        /// The setting for user
        /// </summary>
        UserSettingsModel UserSettings { get; set; }

        /// <summary>
        /// Read-only, unlike UserSettings, which is settable.
        /// </summary>
        UserModel User { get; }

        /// <summary>
        /// ActivationState is settable alongside ActivationToken.
        /// </summary>
        ActivationState ActivationState { get; set; }

        BrandingModel Branding { get; set; }

        /// <summary>
        /// Determines the BaseURI for this client ID and other settings info
        /// </summary>
        Uri BaseURIFromClientID(string clientID);

        /// <summary>
        /// Start and Reset are the service lifecycle calls.
        /// </summary>
        void Start();

        void Reset();

        bool AppSyncing { get; set; }

        /// <summary>
        /// Read-only flag that the pass-in-use methods sit beside.
        /// </summary>
        bool UsesPinPassword { get; }

        void ResaveEncryptedItems();

        /// <summary>
        /// Method pair alongside the ActivationToken property.
        /// </summary>
        TokenModel GetActivationToken();

        void SetActivationToken(TokenModel model);

        string GetPassInUse();

        string GetPassHashInUse();

        DateTime LastExpenseNatureDate { get; set; }

        /// <summary>
        /// Capability and enablement are separate flags, so a device can support biometrics while
        /// the user has them off.
        /// </summary>
        bool HasBiometricsCapability { get; set; }

        bool IsBiometricsEnabled { get; set; }

        AvailableBiometricTypes AvailableBiometricType { get; set; }

        /// <summary>
        /// Read-only text and icon for the current biometric type.
        /// </summary>
        string AvailableBiometricTypeFormated { get; }

        string BiometricIconSource { get; }

        /// <summary>
        /// Settable, so it can be set once the attempt limit is hit.
        /// </summary>
        bool MaxBiometricAttemptsReached { get; set; }

        void EnableBiometrics(bool enableBiometrics);

        void SetupBiometricOptions();

        /// <summary>
        /// Registers a callback and takes no arguments.
        /// </summary>
        void SetMaxBionetricAttemptsCallback();

        /// <summary>
        /// Reads the pin from the key chain rather than from the Pin property.
        /// </summary>
        string GetPinFromKeyChain();

        void PersistNeoUserSettings(UserSettingsModel userSettingsModel);

        /// <summary>
        /// Uses the caller's HttpClient, so that client's base address and handlers apply.
        /// </summary>
        Task GetTripImageJSON(HttpClient httpClient);

        /// <summary>
        /// GUID is settable, unlike Version and BaseURI.
        /// </summary>
        string GUID { get; set; }
    }
}
