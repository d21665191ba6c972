/*
 * Keeps the app's settings and credentials in one observable service, backed by three stores: the
 * `ISettings` preferences, a keychain account from `Xamarin.Auth`, and in-memory fields. Most
 * persisted properties read straight from preferences under `_syncRoot` on every get. Each setter
 * compares the new value first, writes it, calls `Resync`, then raises change notifications.
 * Sensitive values (user settings, activation token) are AES-encrypted with the key pair from
 * `GetPassInUse`/`GetPassHashInUse`, which is either the password or the PIN and its hash held in
 * the keychain account. `Start` must run before anything that touches `SecureAccount`, because
 * only `HandleVersioning` (through its `finally`) and the legacy upgrade assign it.
 */
namespace GARTEDOR.Mobile.Services
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Threading.Tasks;
	using Autofac;
	using GARTEDOR.Mobile.Core;
	using GARTEDOR.Mobile.Models;
	using GARTEDOR.Mobile.Resources;
	using Newtonsoft.Json;
	using Plugin.Fingerprint.Abstractions;
	using Xamarin.Auth;
	using Xamarin.Essentials;
	using Xamarin.Forms;
	using Xamarin.Forms.Internals;
	using static GARTEDOR.Mobile.Core.Common;
	using HttpClient = System.Net.Http.HttpClient;
	using Task = System.Threading.Tasks.Task;
	using Timer = GARTEDOR.Mobile.Core.Timer;

	[Preserve]
	public class SettingsService : AbstractNpcObject, ISettingsService
	{
		/// <summary>
		/// Held only in memory and filled by `GetTripImageJSON`; nothing here writes it to
		/// preferences.
		/// </summary>
		private List<TripImageDataModel> _tripImagesData;

		public List<TripImageDataModel> TripImagesData
		{
			get => _tripImagesData;
			set
			{
				if (Equals(_tripImagesData, value))
				{
					return;
				}

				_tripImagesData = value;
				OnPropertyChanged(nameof(TripImagesData));
			}
		}

		/// <summary>
		/// Stored in preferences under its own name; defaults to false when never set.
		/// </summary>
		public bool SkipDematHint
		{
			get
			{
				lock (_syncRoot)
				{
					return preferences.GetBool(nameof(SkipDematHint), false);
				}
			}
			set
			{
				if (SkipDematHint == value)
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetBool(nameof(SkipDematHint), value);
					preferences.Resync();
				}

				OnPropertyChanged(nameof(SkipDematHint));
			}
		}

		private IAnalyticsService _analytics;

		public IAnalyticsService Analytics
		{
			get => _analytics;
			set
			{
				if (Equals(_analytics, value))
				{
					return;
				}

				_analytics = value;
				OnPropertyChanged(nameof(Analytics));
			}
		}

		/// <summary>
		/// One-shot cooldown timer created in the constructor; it clears
		/// `MaxBiometricAttemptsReached` 30 seconds after `SetMaxBionetricAttemptsCallback` starts
		/// it.
		/// </summary>
		private Timer _biometrixMaxAttemptsTimer;

		private Timer biometrixMaxAttemptsTimer
		{
			get => _biometrixMaxAttemptsTimer;
			set
			{
				if (Equals(_biometrixMaxAttemptsTimer, value))
				{
					return;
				}

				_biometrixMaxAttemptsTimer = value;
				OnPropertyChanged(nameof(biometrixMaxAttemptsTimer));
			}
		}

		/// <summary>
		/// The keychain account whose `Properties` hold `PasswordHash`, `PinHash` and, while
		/// biometrics are on, the wrapped PIN under "Pin".
		/// </summary>
		private Account _secureAccount;

		public Account SecureAccount
		{
			get => _secureAccount;
			set
			{
				if (Equals(_secureAccount, value))
				{
					return;
				}

				_secureAccount = value;
				// Every property below reads from this account, so each one is re-announced when
				// the account instance changes.
				OnPropertyChanged(nameof(PasswordHash));
				OnPropertyChanged(nameof(UsesPinPassword));
				OnPropertyChanged(nameof(UserSettings));
				OnPropertyChanged(nameof(User));
				OnPropertyChanged(nameof(PinHash));
				OnPropertyChanged(nameof(SecureAccount));
			}
		}

		/// <summary>
		/// When true, `SetupBiometricOptions` reports no biometric capability, whatever the device
		/// supports.
		/// </summary>
		public bool UsesSSO
		{
			get
			{
				lock (_syncRoot)
				{
					return preferences.GetBool(nameof(UsesSSO), false);
				}
			}
			set
			{
				if (UsesSSO == value)
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetBool(nameof(UsesSSO), value);
					preferences.Resync();
				}

				OnPropertyChanged(nameof(UsesSSO));
			}
		}

		private bool _showWelcomeMessage;

		public bool ShowWelcomeMessage
		{
			get => _showWelcomeMessage;
			set
			{
				if (_showWelcomeMessage == value)
				{
					return;
				}

				_showWelcomeMessage = value;
				OnPropertyChanged(nameof(ShowWelcomeMessage));
			}
		}

		/// <summary>
		/// True whenever no password hash is stored, including before `SecureAccount` is loaded, so
		/// the PIN becomes the active key as soon as the password hash is blanked.
		/// </summary>
		public bool UsesPinPassword => string.IsNullOrEmpty(PasswordHash);

		/// <summary>
		/// Persisted as the enum's integer in string form; a missing key reads "0", which parses to
		/// the enum's zero value. Only text that is not a number falls back to `ConfigLoading`.
		/// </summary>
		public AccountSyncState SyncState
		{
			get
			{
				lock (_syncRoot)
				{
					if (int.TryParse(preferences.Get(nameof(SyncState), "0"), out var num))
					{
						return (AccountSyncState)num;
					}

					return AccountSyncState.ConfigLoading;
				}
			}
			set
			{
				if (SyncState == value)
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetObject(nameof(SyncState), (int)value);
					preferences.Resync();
				}

				OnPropertyChanged(nameof(SyncState));
			}
		}

		private IDataRepository _dataRepo;

		public IDataRepository DataRepo
		{
			get => _dataRepo;
			set
			{
				if (Equals(_dataRepo, value))
				{
					return;
				}

				_dataRepo = value;
				OnPropertyChanged(nameof(DataRepo));
			}
		}

		private ISettings preferences { get; }

		private IEncryptionService encryption { get; }

		private IBiometricsService biometrics { get; }

		private ICrashlyticsService _crashlytics;

		private ICrashlyticsService crashlytics
		{
			get => _crashlytics;
			set
			{
				if (Equals(_crashlytics, value))
				{
					return;
				}

				_crashlytics = value;
				OnPropertyChanged(nameof(crashlytics));
			}
		}

		public IDeviceInfo DeviceInfo { get; }

		private bool _isAppSyncing;

		public bool AppSyncing
		{
			get => _isAppSyncing;
			set
			{
				if (_isAppSyncing == value)
				{
					return;
				}

				_isAppSyncing = value;
				OnPropertyChanged(nameof(AppSyncing));
			}
		}

		public string ClientID
		{
			get
			{
				lock (_syncRoot)
				{
					return preferences.Get(nameof(ClientID), null);
				}
			}
			set
			{
				// The comparison uses the raw incoming value, before it is normalized below.
				if (string.Equals(ClientID, value, StringComparison.Ordinal))
				{
					return;
				}

				lock (_syncRoot)
				{
					if (value != null)
					{
						value = value.ToLower().TrimEnd('/');
					}

					preferences.Set(nameof(ClientID), value);
					preferences.Resync();
					// `BaseURI`'s setter locks `_syncRoot` again; `lock` is re-entrant on the same
					// thread, so this does not block.
					BaseURI = BaseURIFromClientID(value);
				}

				OnPropertyChanged(nameof(ClientID));
			}
		}

		private Uri _baseUri;

		/// <summary>
		/// Cached in `_baseUri` after the first successful parse of the stored text. When the text
		/// is missing or not absolute, the field stays null and parsing is retried on the next get.
		/// </summary>
		public Uri BaseURI
		{
			get
			{
				lock (_syncRoot)
				{
					if (_baseUri == null)
					{
						Uri.TryCreate(preferences.Get(nameof(BaseURI), null), UriKind.Absolute, out _baseUri);
					}

					return _baseUri;
				}
			}
			set
			{
				if (_baseUri == value)
				{
					return;
				}

				lock (_syncRoot)
				{
					_baseUri = value;
					OnPropertyChanged(nameof(BaseURI));
					// A null URI is stored as an empty string, which `TryCreate` later fails to
					// parse, so the getter returns null again.
					preferences.Set(nameof(BaseURI), value == null ? "" : value.AbsoluteUri);
					preferences.Resync();
				}
			}
		}

		/// <summary>
		/// Persisted as an int string like `SyncState`; a missing key parses to the enum's zero
		/// value, and text that is not a number gives `NotSet`.
		/// </summary>
		public ActivationState ActivationState
		{
			get
			{
				lock (_syncRoot)
				{
					if (int.TryParse(preferences.Get(nameof(ActivationState), "0"), out var num))
					{
						return (ActivationState)num;
					}

					return ActivationState.NotSet;
				}
			}
			set
			{
				if (ActivationState == value)
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetObject(nameof(ActivationState), (int)value);
					preferences.Resync();
				}

				OnPropertyChanged(nameof(ActivationState));
			}
		}

		/// <summary>
		/// In-memory copy only; the encrypted persisted form is written and read through
		/// `SetActivationToken` and `GetActivationToken`.
		/// </summary>
		private TokenModel _activationToken;

		public TokenModel ActivationToken
		{
			get => _activationToken;
			set
			{
				if (Equals(_activationToken, value))
				{
					return;
				}

				_activationToken = value;
				OnPropertyChanged(nameof(ActivationToken));
			}
		}

		public string FirebaseToken
		{
			get
			{
				lock (_syncRoot)
				{
					// The preference key carries a "String" suffix, so it differs from the
					// property name.
					return preferences.Get(nameof(FirebaseToken) + "String", null);
				}
			}
			set
			{
				if (string.Equals(FirebaseToken, value, StringComparison.Ordinal))
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.Set(nameof(FirebaseToken) + "String", value);
					preferences.Resync();
				}

				OnPropertyChanged(nameof(FirebaseToken));
			}
		}

		/// <summary>
		/// The plain password lives only in this field and is never written to preferences; after a
		/// restart it is empty until set again.
		/// </summary>
		private string _password;

		public string Password
		{
			get
			{
				lock (_syncRoot)
				{
					return _password;
				}
			}
			set
			{
				if (string.Equals(_password, value, StringComparison.Ordinal))
				{
					return;
				}

				lock (_syncRoot)
				{
					// Writing `PasswordHash` saves into `SecureAccount`, so the account must
					// already be loaded. Setting null or empty blanks the hash, which switches
					// `UsesPinPassword` to true.
					PasswordHash = !string.IsNullOrEmpty(value) ? encryption.GetSHA256Hash(value, true) : null;
					_password = value;
					OnPropertyChanged(nameof(UserSettings));
					OnPropertyChanged(nameof(User));
					OnPropertyChanged(nameof(Password));
				}
			}
		}

		public string PasswordHash
		{
			get
			{
				lock (_syncRoot)
				{
					// A missing key or an unloaded account both read as empty, which
					// `UsesPinPassword` treats as PIN mode.
					return SecureAccount != null && SecureAccount.Properties.ContainsKey(nameof(PasswordHash))
						? SecureAccount.Properties[nameof(PasswordHash)]
						: string.Empty;
				}
			}
			set
			{
				if (string.Equals(PasswordHash, value, StringComparison.Ordinal))
				{
					return;
				}

				lock (_syncRoot)
				{
					// Null is stored as empty because the keychain properties hold strings and
					// empty is the "no password" marker.
					SecureAccount.Properties[nameof(PasswordHash)] = value ?? string.Empty;
					SyncSecureAccount();
					preferences.Resync();
					OnPropertyChanged(nameof(UsesPinPassword));
				}

				OnPropertyChanged(nameof(UserSettings));
				OnPropertyChanged(nameof(User));
				OnPropertyChanged(nameof(PasswordHash));
			}
		}

		private string _pin;

		public string Pin
		{
			get
			{
				lock (_syncRoot)
				{
					return _pin;
				}
			}
			set
			{
				if (string.Equals(_pin, value, StringComparison.Ordinal))
				{
					return;
				}

				lock (_syncRoot)
				{
					// Read before the wrap so the check below sees whether a PIN hash already
					// exists in the keychain account.
					var pinHash = PinHash;
					// The stored PIN is the entered value wrapped between two fixed strings, and
					// that wrapped form is what Pin returns and what keys are derived from. A null
					// value clears it, so no key is derived until a PIN is set again.
					var password = "gartedor" + value + "neo";
					// The hash is written only when none exists yet. Later PIN values replace only
					// the in-memory `_pin`, which keeps the first hash until
					// `ClearCurrentPasswordData` blanks it.
					if ((string.IsNullOrEmpty(pinHash)) && (value != null))
					{
						var hash = encryption.GetSHA256Hash(password, true);
						SecureAccount.Properties[nameof(PinHash)] = hash;
						SyncSecureAccount();
					}

					_pin = value != null ? password : null;
					OnPropertyChanged(nameof(UserSettings));
					OnPropertyChanged(nameof(User));
					OnPropertyChanged(nameof(Pin));
				}
			}
		}

		public string PinHash
		{
			get
			{
				lock (_syncRoot)
				{
					// Unlike `PasswordHash`, this indexes the key directly, so it relies on
					// `UseSecureAccountStore` having added `PinHash` to the account.
					return SecureAccount != null ? SecureAccount.Properties[nameof(PinHash)] : string.Empty;
				}
			}
			set
			{
				if (string.Equals(PinHash, value, StringComparison.Ordinal))
				{
					return;
				}

				lock (_syncRoot)
				{
					SecureAccount.Properties[nameof(PinHash)] = value ?? string.Empty;
					SyncSecureAccount();
					preferences.Resync();
				}

				OnPropertyChanged(nameof(UserSettings));
				OnPropertyChanged(nameof(User));
				OnPropertyChanged(nameof(PinHash));
			}
		}

		/// <summary>
		/// Persisted counter of failed password entries; reads 0 when never set and is reset to 0
		/// by `Reset`.
		/// </summary>
		public int WrongPasswordTries
		{
			get
			{
				lock (_syncRoot)
				{
					return preferences.GetInt(nameof(WrongPasswordTries), 0);
				}
			}
			set
			{
				if (WrongPasswordTries == value)
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetInt(nameof(WrongPasswordTries), value);
					preferences.Resync();
					OnPropertyChanged(nameof(WrongPasswordTries));
				}
			}
		}

		/// <summary>
		/// In-memory only. Besides its own setter, it is cleared directly when `UserSettings` is
		/// set to null.
		/// </summary>
		private bool _isAuthenticated;

		public bool IsAuthenticated
		{
			get
			{
				lock (_syncRoot)
				{
					return _isAuthenticated;
				}
			}
			set
			{
				if (_isAuthenticated == value)
				{
					return;
				}

				lock (_syncRoot)
				{
					_isAuthenticated = value;
					OnPropertyChanged(nameof(IsAuthenticated));
				}
			}
		}

		/// <summary>
		/// Loaded from preferences once and then cached in `_calendarsSetting`. The setter compares
		/// references, so a dictionary changed in place and assigned back is skipped; only a
		/// different instance is persisted.
		/// </summary>
		public Dictionary<string, bool> InternalCalendarsSetting
		{
			get
			{
				lock (_syncRoot)
				{
					if (_calendarsSetting == null)
					{
						_calendarsSetting = preferences.GetObject<Dictionary<string, bool>>(nameof(InternalCalendarsSetting)) ??
						                    new Dictionary<string, bool>();
					}

					return _calendarsSetting;
				}
			}
			set
			{
				if (Equals(InternalCalendarsSetting, value))
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetObject(nameof(InternalCalendarsSetting), value);
					preferences.Resync();
					_calendarsSetting = value;
				}

				OnPropertyChanged(nameof(InternalCalendarsSetting));
			}
		}

		private Dictionary<string, bool> _calendarsSetting;

		/// <summary>
		/// Same lazy cache and reference-equality rule as `InternalCalendarsSetting`, using
		/// `_calendarSlices`.
		/// </summary>
		public Dictionary<string, string> InternalCalendarSlices
		{
			get
			{
				lock (_syncRoot)
				{
					if (_calendarSlices == null)
					{
						_calendarSlices = preferences.GetObject<Dictionary<string, string>>(nameof(InternalCalendarSlices)) ??
						                  new Dictionary<string, string>();
					}

					return _calendarSlices;
				}
			}
			set
			{
				if (Equals(InternalCalendarSlices, value))
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetObject(nameof(InternalCalendarSlices), value);
					preferences.Resync();
					_calendarSlices = value;
				}

				OnPropertyChanged(nameof(InternalCalendarSlices));
			}
		}

		private Dictionary<string, string> _calendarSlices;

		/// <summary>
		/// `DateTime.MinValue` means "never synced", and `Reset` writes it back.
		/// </summary>
		public DateTime LastCalendarSyncDate
		{
			get
			{
				lock (_syncRoot)
				{
					var date = preferences.GetDateTime(nameof(LastCalendarSyncDate), DateTime.MinValue);
					return date.Value;
				}
			}
			set
			{
				if (DateTime.Equals(LastCalendarSyncDate, value))
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetDateTime(nameof(LastCalendarSyncDate), value);
					preferences.Resync();
				}

				OnPropertyChanged(nameof(LastCalendarSyncDate));
			}
		}

		public DateTime LastCalendarSyncFailDate
		{
			get
			{
				lock (_syncRoot)
				{
					var date = preferences.GetDateTime(nameof(LastCalendarSyncFailDate), DateTime.MinValue);
					return date.Value;
				}
			}
			set
			{
				if (DateTime.Equals(LastCalendarSyncFailDate, value))
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetDateTime(nameof(LastCalendarSyncFailDate), value);
					preferences.Resync();
				}

				OnPropertyChanged(nameof(LastCalendarSyncFailDate));
			}
		}

		private bool _resetOnSuspend;

		/// <summary>
		/// The first read with nothing stored records the current time and returns it, so the stats
		/// interval counts from that first read.
		/// </summary>
		public DateTime LastStatsSentDate
		{
			get
			{
				lock (_syncRoot)
				{
					var date = preferences.GetDateTime(nameof(LastStatsSentDate), DateTime.MinValue).Value;
					if (date == DateTime.MinValue)
					{
						var currentTime = DateTime.Now;
						preferences.SetDateTime(nameof(LastStatsSentDate), currentTime);
						preferences.Resync();
						date = currentTime;
					}

					return date;
				}
			}
			set
			{
				if (DateTime.Equals(LastStatsSentDate, value))
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetDateTime(nameof(LastStatsSentDate), value);
					preferences.Resync();
				}

				OnPropertyChanged(nameof(LastStatsSentDate));
			}
		}

		/// <summary>
		/// The first read with nothing stored records yesterday's date (today at midnight minus one
		/// day), so the first comparison with today sees a day already passed.
		/// </summary>
		public DateTime LastGeolocationDate
		{
			get
			{
				lock (_syncRoot)
				{
					var date = preferences.GetDateTime(nameof(LastGeolocationDate), DateTime.MinValue);
					var date_value = date.Value;
					if (date_value == DateTime.MinValue)
					{
						preferences.SetDateTime(nameof(LastGeolocationDate), DateTime.Today.AddDays(-1));
						preferences.Resync();
						date_value = DateTime.Today.AddDays(-1);
					}

					return date_value;
				}
			}
			set
			{
				if (DateTime.Equals(LastGeolocationDate, value))
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetDateTime(nameof(LastGeolocationDate), value);
					preferences.Resync();
				}

				OnPropertyChanged(nameof(LastGeolocationDate));
			}
		}

		public DateTime LastAppSyncDate
		{
			get
			{
				lock (_syncRoot)
				{
					var date = preferences.GetDateTime(nameof(LastAppSyncDate), DateTime.MinValue);
					return date.Value;
				}
			}
			set
			{
				if (DateTime.Equals(LastAppSyncDate, value))
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetDateTime(nameof(LastAppSyncDate), value);
					preferences.Resync();
				}

				OnPropertyChanged(nameof(LastAppSyncDate));
			}
		}

		private object _syncRoot = new object();

		private UserSettingsModel _userSettings;

		/// <summary>
		/// Stored encrypted under the active key pair and decrypted lazily once into
		/// `_userSettings`. With no key (no password and no PIN), the getter returns whatever is
		/// cached, possibly null, and leaves the stored text untouched.
		/// </summary>
		public UserSettingsModel UserSettings
		{
			get
			{
				lock (_syncRoot)
				{
					// The key pair is chosen by `UsesPinPassword`, so the decrypt below must use
					// the same mode that was active when the settings were saved.
					var encryptionKey = GetPassInUse();
					var hashKey = GetPassHashInUse();

					if (_userSettings == null)
					{
						var value = preferences.Get(nameof(UserSettings), null);

						if (value != null && !string.IsNullOrEmpty(encryptionKey))
						{
							// The extra arguments match every other AES call in this class;
							// encrypt and decrypt must use the same values or the stored text
							// cannot be read back.
							var json = encryption.AESDecrypt(value, encryptionKey, hashKey, 1000, "");
							_userSettings = JsonConvert.DeserializeObject<UserSettingsModel>(json);
						}
					}

					return _userSettings;
				}
			}
			set
			{
				if (Equals(_userSettings, value))
				{
					return;
				}

				lock (_syncRoot)
				{
					if (value != null)
					{
						if (!value.Equals(_userSettings))
						{
							var encryptionKey = GetPassInUse();
							var hashKey = GetPassHashInUse();
							var json = JsonConvert.SerializeObject(value);
							var encrypted = encryption.AESEncrypt(json, encryptionKey, hashKey, 1000, "");
							// With no key the encrypted text is discarded and nothing is
							// persisted, but the value is still cached and announced below, so it
							// lasts only for this session.
							if (!string.IsNullOrEmpty(encryptionKey))
							{
								preferences.Set(nameof(UserSettings), encrypted);
								preferences.Resync();
							}

							_userSettings = value;
							OnPropertyChanged(nameof(User));
							OnPropertyChanged(nameof(UserSettings));
						}
					}
					else
					{
						// Null clears the stored settings and the cache and marks the user as not
						// authenticated.
						preferences.Remove(nameof(UserSettings));
						preferences.Resync();
						_isAuthenticated = false;
						_userSettings = null;
						OnPropertyChanged(nameof(User));
					}
				}
			}
		}

		/// <summary>
		/// Goes through `UserSettings`, so the first read may trigger decryption.
		/// </summary>
		public UserModel User
		{
			get
			{
				if (UserSettings != null)
				{
					return UserSettings.User;
				}

				return null;
			}
		}

		public BrandingModel Branding
		{
			get
			{
				lock (_syncRoot)
				{
					// Falls back to `BrandingModel.Default` when nothing is stored.
					return preferences.GetObject<BrandingModel>(nameof(Branding)) ?? BrandingModel.Default;
				}
			}
			set
			{
				if (Equals(Branding, value))
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetObject(nameof(Branding), value);
					preferences.Resync();
					OnPropertyChanged(nameof(Branding));
				}
			}
		}

		public bool ResetOnSuspend
		{
			get => _resetOnSuspend;
			set
			{
				if (_resetOnSuspend == value)
				{
					return;
				}

				_resetOnSuspend = value;
				OnPropertyChanged(nameof(ResetOnSuspend));
			}
		}

		public Uri BaseURIFromClientID(string clientID)
		{
			Uri retVal = null;
			if (string.IsNullOrEmpty(clientID)) return retVal;
			if (clientID.StartsWith("http"))
			{
				Uri.TryCreate($"{clientID}/1/Corporate.svc", UriKind.RelativeOrAbsolute, out retVal);
			}
			else
			{
				Uri.TryCreate($"https://api.corporate-host.example/{clientID}/1/Corporate.svc", UriKind.RelativeOrAbsolute, out retVal);
			}

			return retVal;
		}

		public DateTime LastExpenseNatureDate
		{
			get
			{
				lock (_syncRoot)
				{
					var date = preferences.GetDateTime(nameof(LastExpenseNatureDate), DateTime.MinValue);
					return date.Value;
				}
			}
			set
			{
				if (DateTime.Equals(LastExpenseNatureDate, value))
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.SetDateTime(nameof(LastExpenseNatureDate), value);
					preferences.Resync();
				}

				OnPropertyChanged(nameof(LastExpenseNatureDate));
			}
		}

		private bool _isBiometricsEnabled;

		public bool IsBiometricsEnabled
		{
			get => _isBiometricsEnabled;
			set
			{
				if (_isBiometricsEnabled == value)
				{
					return;
				}

				_isBiometricsEnabled = value;
				OnPropertyChanged(nameof(IsBiometricsEnabled));
			}
		}

		private bool _hasBiometricsCapability;

		public bool HasBiometricsCapability
		{
			get => _hasBiometricsCapability;
			set
			{
				if (_hasBiometricsCapability == value)
				{
					return;
				}

				_hasBiometricsCapability = value;
				OnPropertyChanged(nameof(HasBiometricsCapability));
			}
		}

		/// <summary>
		/// Names of embedded SVG resources: the Face ID icon for `FaceId`, the Touch ID icon for
		/// every other type, including `None`.
		/// </summary>
		public string BiometricIconSource =>
			AvailableBiometricType == AvailableBiometricTypes.FaceId ? "GARTEDOR.Mobile.Views.Images.FaceID.svg" : "GARTEDOR.Mobile.Views.Images.TouchID.svg";

		public string AvailableBiometricTypeFormated =>
			AvailableBiometricType == AvailableBiometricTypes.FaceId ? Resource.Biometric_FaceID_Label : Resource.Biometric_TouchID_Label;

		private AvailableBiometricTypes _availableBiometricType;

		/// <summary>
		/// Two derived properties depend on this value, so their changes are raised here as well.
		/// </summary>
		public AvailableBiometricTypes AvailableBiometricType
		{
			get => _availableBiometricType;
			set
			{
				if (_availableBiometricType == value)
				{
					return;
				}

				_availableBiometricType = value;
				OnPropertyChanged(nameof(BiometricIconSource));
				OnPropertyChanged(nameof(AvailableBiometricTypeFormated));
				OnPropertyChanged(nameof(AvailableBiometricType));
			}
		}

		private bool _maxBiometricAttemptsReached;

		public bool MaxBiometricAttemptsReached
		{
			get => _maxBiometricAttemptsReached;
			set
			{
				if (_maxBiometricAttemptsReached == value)
				{
					return;
				}

				_maxBiometricAttemptsReached = value;
				OnPropertyChanged(nameof(MaxBiometricAttemptsReached));
			}
		}

		/// <summary>
		/// Installation identifier, created once by `SetupGUID` and kept in preferences across
		/// launches.
		/// </summary>
		public string GUID
		{
			get
			{
				lock (_syncRoot)
				{
					return preferences.Get(nameof(GUID), null);
				}
			}
			set
			{
				if (string.Equals(GUID, value, StringComparison.Ordinal))
				{
					return;
				}

				lock (_syncRoot)
				{
					preferences.Set(nameof(GUID), value);
					preferences.Resync();
				}

				OnPropertyChanged(nameof(GUID));
			}
		}

		/// <summary>
		/// The running assembly's version text, compared with the saved "SettingsVersion" during
		/// `HandleVersioning`.
		/// </summary>
		public string Version { get; } = CurrentAssembly.GetName().Version.ToString();

		public SettingsService(ISettings settings, IEncryptionService encryptionService, IDeviceInfo deviceInfo,
			IDataRepository dataRepository, IBiometricsService biometricsService, IAnalyticsService analyticsService)
		{
			preferences = settings;
			encryption = encryptionService;
			biometrics = biometricsService;
			DataRepo = dataRepository;
			DeviceInfo = deviceInfo;
			Analytics = analyticsService;
			// Resolved from the global container rather than injected, so the container must be
			// built before this service is constructed.
			crashlytics = App.Container.Resolve<ICrashlyticsService>();
			ResetOnSuspend = true;
			biometrixMaxAttemptsTimer = new Timer(TimeSpan.FromSeconds(30), () =>
			{
				MaxBiometricAttemptsReached = false;
				// Stopping inside the callback makes the timer fire once per `Start` call.
				biometrixMaxAttemptsTimer.Stop();
			});
			// Starts a background task that is not awaited, so the biometric properties may still
			// be unset when the constructor returns.
			SetupBiometricOptions();
		}

		/// <summary>
		/// Order matters: the GUID exists before it is sent to Crashlytics, and `HandleVersioning`
		/// loads `SecureAccount`, which the password, PIN and biometric members need.
		/// </summary>
		public void Start()
		{
			SetupGUID();
			crashlytics.SetCustomKey(nameof(GUID), GUID);
			HandleVersioning();
		}

		private void SetupGUID()
		{
			if (!string.IsNullOrEmpty(GUID))
			{
				return;
			}

			GUID = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Runs the upgrade steps for the saved settings version. Whatever happens, including a
		/// version string that `System.Version` cannot parse and that lands in the catch, the
		/// `finally` loads the keychain account matching this package or creates a new one.
		/// </summary>
		private void HandleVersioning()
		{
			try
			{
				var preferenceSettingsVersion = preferences.Get("SettingsVersion", null);
				switch (GetVersionInfo(preferenceSettingsVersion))
				{
					case AppVersionInfos.NewerThan20120:
					case AppVersionInfos.MatchesSavedVersion:
						break;
					case AppVersionInfos.Between18100And20120:
						UpgradeTo2012();
						SaveVersionInPreference();
						break;
					case AppVersionInfos.OlderThan18100:
						UpgrateTo1813();
						UpgradeTo2012();
						SaveSecureVersion();
						break;
					case AppVersionInfos.NewInstall:
						SaveSecureVersion();
						break;
				}
			}
			catch (Exception e)
			{
				App.LogNativeError(nameof(SettingsService) + "." + nameof(HandleVersioning), e);
			}
			finally
			{
				SecureAccount = AccountStore.Create()
					.FindAccountsForService("GARTEDOR Mobile")
					?.FirstOrDefault(account => account.Username == AppInfo.PackageName) ?? UseSecureAccountStore();
			}
		}

		private AppVersionInfos GetVersionInfo(string preferenceSettingsVersion)
		{
			if (string.IsNullOrEmpty(preferenceSettingsVersion))
			{
				return AppVersionInfos.NewInstall;
			}

			var doesVersionMatch = Version != null && Version.Equals(preferenceSettingsVersion);
			var isOlderThan18100 = new System.Version(preferenceSettingsVersion) < new System.Version("18.1.0.0");
			var isLaterThan18100 = new System.Version(preferenceSettingsVersion) >= new System.Version("18.1.0.0");
			var isEarlierThan20120 = new System.Version(preferenceSettingsVersion) < new System.Version("20.1.2.0");
			var isBetween18100And20120 = isLaterThan18100 && isEarlierThan20120;
			if (doesVersionMatch)
			{
				return AppVersionInfos.MatchesSavedVersion;
			}

			if (isOlderThan18100)
			{
				return AppVersionInfos.OlderThan18100;
			}

			if (isBetween18100And20120)
			{
				return AppVersionInfos.Between18100And20120;
			}


			// Assume anything past 20.1.2 is a new app version.
			return AppVersionInfos.NewerThan20120;
		}

		/// <summary>
		/// Moves the plain legacy password out of preferences. With no password, the data
		/// repository is reset. With one, a keychain account is built from its hash, and the
		/// activation token and user settings, read as plain objects, are saved again encrypted
		/// under the password key.
		/// </summary>
		private void UpgrateTo1813()
		{
			// CookieStorage and LastCookieRefreshDate are deprecated as of 18.1.3
			preferences.Remove("CookieStorage");
			preferences.Remove("LastCookieRefreshDate");
			var passwordBackup = preferences.Get("Password", null);
			preferences.Remove("Password");
			if (string.IsNullOrEmpty(passwordBackup))
			{
				DataRepo.Reset();
			}
			else
			{
				// The Password setter below also sets PasswordHash, so this line and that setter
				// must agree on the hash call. UseSecureAccountStore copies the hash into the
				// keychain account that the setters write to.
				preferences.Set(nameof(PasswordHash), encryption.GetSHA256Hash(passwordBackup, true));
				// Must come before the `Password` assignment, because that setter writes the hash
				// into `SecureAccount`.
				SecureAccount = UseSecureAccountStore();
				Password = passwordBackup;
				var activationToken = preferences.GetObject<TokenModel>(nameof(ActivationToken));
				// With the password now in memory, `GetPassInUse` returns it, so this call stores
				// the token encrypted instead of removing it.
				SetActivationToken(activationToken);
				var user = preferences.GetObject<UserSettingsModel>(nameof(UserSettings));
				if (user != null)
				{
					UserSettings = user;
				}
			}

			SaveVersionInPreference();
		}

		private void UpgradeTo2012()
		{
			DataRepo.UpgradeTo2012();
		}

		/// <summary>
		/// Creates and saves a fresh keychain account before recording the version;
		/// `HandleVersioning`'s `finally` then finds that account.
		/// </summary>
		private void SaveSecureVersion()
		{
			UseSecureAccountStore();
			SaveVersionInPreference();
		}

		private void SaveVersionInPreference()
		{
			preferences.Set("SettingsVersion", Version);
			preferences.Resync();
		}

		/// <summary>
		/// Builds an account named after the package, seeds `PasswordHash` from the legacy
		/// preference (empty if missing) and an empty `PinHash`, and saves it under the app's
		/// keychain service. A save failure is logged, and the unsaved account is still returned
		/// for use in memory.
		/// </summary>
		private Account UseSecureAccountStore()
		{
			var secureAccount = new Account(AppInfo.PackageName ?? "");
			var passwordHash = preferences.Get(nameof(PasswordHash), null);
			secureAccount.Properties.Add(nameof(PasswordHash), passwordHash ?? string.Empty);
			secureAccount.Properties.Add(nameof(PinHash), string.Empty);
			try
			{
				AccountStore.Create().Save(secureAccount, "GARTEDOR Mobile");
			}
			catch (Exception e)
			{
				App.LogNativeError(nameof(SettingsService) + "." + nameof(UseSecureAccountStore) + ".AccountStore.Create().Save()", e);
			}

			return secureAccount;
		}

		/// <summary>
		/// Returns the service to its signed-out state. `ClearCurrentPasswordData` runs before
		/// `UserSettings` is set to null, so the password and PIN keys are already empty when the
		/// cached settings are dropped.
		/// </summary>
		public void Reset()
		{
			ClientID = null;
			Password = null;
			UsesSSO = false;
			SkipDematHint = false;
			ShowWelcomeMessage = false;
			ClearCurrentPasswordData();
			ActivationToken = null;
			WrongPasswordTries = 0;
			UserSettings = null;
			Analytics.EndService();
			Branding = BrandingModel.Default;
			ActivationState = ActivationState.NotSet;
			SyncState = AccountSyncState.NotSet;
			InternalCalendarsSetting = new Dictionary<string, bool>();
			InternalCalendarSlices = new Dictionary<string, string>();
			LastCalendarSyncDate = DateTime.MinValue;
			LastExpenseNatureDate = DateTime.MinValue;
			LastAppSyncDate = DateTime.MinValue;
		}

		/// <summary>
		/// Clears the PIN in memory, removes any legacy hash keys from preferences, blanks both
		/// hashes in the keychain account, and turns biometrics off, which also drops the stored
		/// "Pin". The final save writes all of this to the keychain.
		/// </summary>
		private void ClearCurrentPasswordData()
		{
			//Clears the current pin
			Pin = null;
			if (preferences.Contains(nameof(PinHash)))
			{
				preferences.Remove(nameof(PinHash));
			}

			if (preferences.Contains(nameof(PasswordHash)))
			{
				preferences.Remove(nameof(PasswordHash));
			}

			//Clears the current hash key
			SecureAccount.Properties[nameof(PasswordHash)] = string.Empty;
			SecureAccount.Properties[nameof(PinHash)] = string.Empty;
			EnableBiometrics(false);
			SyncSecureAccount();

		}

		/// <summary>
		/// Password mode is chosen only when a password hash exists; otherwise the wrapped PIN is
		/// the key, which may be null before a PIN is entered.
		/// </summary>
		public string GetPassInUse()
		{
			if (!UsesPinPassword)
			{
				return Password;
			}

			return Pin;
		}

		public string GetPassHashInUse()
		{
			if (!UsesPinPassword)
			{
				return PasswordHash;
			}

			return PinHash;
		}

		/// <summary>
		/// Order is required: `ResaveUserSettings` reads `Password` and `PasswordHash` to decrypt,
		/// and clearing them afterward switches `UsesPinPassword` to true, so later reads use the
		/// PIN key the data was just re-encrypted with.
		/// </summary>
		public void ResaveEncryptedItems()
		{
			ResaveUserSettings();
			ClearOldPasswordRelatedFields();
		}

		//clears the password/passwordhash as these are no longer used and should not remain encrypted with them.
		private void ClearOldPasswordRelatedFields()
		{
			Password = string.Empty;
			PasswordHash = string.Empty;
			preferences.Resync();
		}

		/// <summary>
		/// Does nothing unless both the password and its hash are present, since both are needed to
		/// decrypt the old values.
		/// </summary>
		private void ResaveUserSettings()
		{
			if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(PasswordHash))
			{
				return;
			}

			var array = new List<string>
			{
				nameof(ActivationToken),
				nameof(UserSettings)
			};
			array.ForEach(token => { Rencrypt(token); });
		}

		/// <summary>
		/// Decrypts one stored value with the password pair and re-encrypts it with the PIN pair,
		/// so `Pin` and `PinHash` must already be set. A missing key is skipped.
		/// </summary>
		private void Rencrypt(string tokenName)
		{
			var encryptedValue = preferences.Get(tokenName, null);
			if (encryptedValue == null)
			{
				return;
			}

			var decryptedValue = encryption.AESDecrypt(encryptedValue, Password, PasswordHash, 1000, "");
			var encryptedNewPassword = encryption.AESEncrypt(decryptedValue, Pin, PinHash, 1000, "");
			preferences.Set(tokenName, encryptedNewPassword);
			preferences.Resync();
		}

		/// <summary>
		/// Reads and decrypts the token with the active key pair. It returns null when nothing is
		/// stored or no key is available, and also when decryption or parsing throws, which is
		/// logged instead of rethrown.
		/// </summary>
		public TokenModel GetActivationToken()
		{
			lock (_syncRoot)
			{
				var value = preferences.Get(nameof(ActivationToken), null);

				var encryptionKey = GetPassInUse();
				var hashKey = GetPassHashInUse();

				if (value != null && !string.IsNullOrEmpty(encryptionKey))
				{
					try
					{
						var json = encryption.AESDecrypt(value, encryptionKey, hashKey, 1000, "");
						return JsonConvert.DeserializeObject<TokenModel>(json);
					}
					catch (Exception e)
					{
						App.LogNativeError(nameof(SettingsService) + "." + nameof(GetActivationToken), e);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Always updates the in-memory token. The persisted copy is removed when the model is null
		/// or no key is available, and otherwise replaced with the encrypted JSON.
		/// </summary>
		public void SetActivationToken(TokenModel model)
		{
			lock (_syncRoot)
			{
				ActivationToken = model;

				var encryptionKey = GetPassInUse();
				var hashKey = GetPassHashInUse();

				if (model == null || string.IsNullOrEmpty(encryptionKey))
				{
					preferences.Remove(nameof(ActivationToken));
					preferences.Resync();
					return;
				}

				var json = JsonConvert.SerializeObject(model);
				var encrypted = encryption.AESEncrypt(json, encryptionKey, hashKey, 1000, "");
				preferences.Set(nameof(ActivationToken), encrypted);
				preferences.Resync();
			}
		}

		/// <summary>
		/// Writes the whole in-memory account back to the keychain; every change to
		/// `SecureAccount.Properties` needs this call before it lasts.
		/// </summary>
		private void SyncSecureAccount()
		{
			AccountStore.Create().Save(SecureAccount, "GARTEDOR Mobile");
		}

		/// <summary>
		/// Enabling copies the current wrapped PIN into the keychain account, where
		/// `GetPinFromKeyChain` can later read it; disabling removes it. The chosen state is also
		/// saved to preferences for `SetupBiometricOptions` to restore.
		/// </summary>
		public void EnableBiometrics(bool enableBiometrics)
		{
			lock (_syncRoot)
			{
				// This early return keeps calls that change nothing from touching `SecureAccount`,
				// which also covers the constructor's background call made before the account is
				// loaded.
				if (IsBiometricsEnabled == enableBiometrics)
				{
					return;
				}

				if (enableBiometrics)
				{
					if (SecureAccount.Properties.ContainsKey("Pin"))
					{
						SecureAccount.Properties["Pin"] = Pin;
					}
					else
					{
						SecureAccount.Properties.Add("Pin", Pin);
					}
				}
				else
				{
					if (SecureAccount.Properties.ContainsKey("Pin"))
					{
						SecureAccount.Properties.Remove("Pin");
					}
				}

				SyncSecureAccount();
				preferences.SetBool("EnableBiometrics", enableBiometrics);
				preferences.Resync();
				IsBiometricsEnabled = enableBiometrics;
				OnPropertyChanged(nameof(IsBiometricsEnabled));
			}
		}

		/// <summary>
		/// Runs on a worker thread. SSO users never get the capability. A fingerprint sensor maps
		/// to `TouchId` and any other type to `FaceId`, and the saved enabled flag is restored only
		/// when the capability exists.
		/// </summary>
		public void SetupBiometricOptions()
		{
			Task.Run(async () =>
			{
				HasBiometricsCapability = !UsesSSO && await biometrics.IsAvailableAsync(false);
				if (HasBiometricsCapability)
				{
					var touchType = await biometrics.GetAuthenticationTypeAsync();
					AvailableBiometricType = touchType == AuthenticationType.Fingerprint
						? AvailableBiometricTypes.TouchId
						: AvailableBiometricTypes.FaceId;
					IsBiometricsEnabled = preferences.GetBool("EnableBiometrics", false);
				}
				else
				{
					AvailableBiometricType = AvailableBiometricTypes.None;
					EnableBiometrics(false);
				}
			});
		}

		/// <summary>
		/// Only Android gets the 30-second lockout flag; on other platforms this call does nothing.
		/// </summary>
		public void SetMaxBionetricAttemptsCallback()
		{
			if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
			{
				MaxBiometricAttemptsReached = true;
				biometrixMaxAttemptsTimer.Start();
			}
		}

		/// <summary>
		/// Returns the wrapped PIN that `EnableBiometrics(true)` stored, or empty when biometrics
		/// were never enabled.
		/// </summary>
		public string GetPinFromKeyChain()
		{
			if (!SecureAccount.Properties.TryGetValue("Pin", out var pin))
			{
				return string.Empty;
			}

			return pin;
		}

		/// <summary>
		/// Takes a users settings and uses the standard encryption functions to write out the user settings
		/// to the local preference settings.
		/// </summary>
		/// <param name="userSettingsModel"></param>
		public void PersistNeoUserSettings(UserSettingsModel userSettingsModel)
		{
			// With no active key this returns without writing anything. Unlike the `UserSettings`
			// setter, it does not update the cached `_userSettings`, so the getter keeps returning
			// the cached instance.
			var encryptionKey = GetPassInUse();
			if (string.IsNullOrEmpty(encryptionKey))
			{
				return;
			}

			var hashKey = GetPassHashInUse();
			var json = JsonConvert.SerializeObject(userSettingsModel);
			var encrypted = encryption.AESEncrypt(json, encryptionKey, hashKey, 1000, "");
			preferences.Set(nameof(UserSettings), encrypted);
			preferences.Resync();
		}

		/// <summary>
		/// Downloads the city image list and replaces `TripImagesData`; network or JSON errors
		/// propagate to the caller.
		/// </summary>
		public async Task GetTripImageJSON(HttpClient httpClient)
		{
			var response = await httpClient.GetStringAsync(GetTripsImagesJSONPath());

			var tripImageObject = JsonConvert.DeserializeObject<List<TripImageDataModel>>(response);
			TripImagesData = tripImageObject;
		}

		private string GetTripsImagesJSONPath()
		{
			// Needs `UserSettings` to be loaded, since the URL is built from its home URL.
			return UserSettings.NeoUIHomeURL + "/home/images/cities/images.json";
		}
	}
}
