/*
 * Handles the app's calls to the production back end. It builds Refit clients over configured
 * native HttpClients, signs the user in, caches a CSRF token, and wraps most calls in Polly
 * policies that re-authenticate when a failure reads as Unauthorized. The constructor builds the
 * base, ping and maintenance clients. The Neo, travel, expense and notification clients are built
 * lazily once the user's Neo API URL is known, and all clients are static, so every instance
 * shares them. Authenticate runs the steps in order: sign-in, secondary client setup, CSRF
 * initialisation, then the user-settings merge. A failed step sets needsReAuth so that Start or a
 * return of connectivity tries again, and public calls mostly report failures through a
 * RestResponseModel status such as Ok, NoConnection, Forbidden or Error.
 */
using Autofac;

using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Models.Requests;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using PropertyChanged;

using Refit;

using Polly;
using Polly.Retry;


using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

using Task = System.Threading.Tasks.Task;

using GARTEDORPageLocator = GARTEDOR.Mobile.Core.IPageLocator;
using GARTEDOR.Mobile.ViewModels;
using System.Threading;

namespace GARTEDOR.Mobile.Services
{
    [Xamarin.Forms.Internals.Preserve]
    [AddINotifyPropertyChangedInterface]
    public partial class RestClientProdService : IRestClientProdService
    {
        #region Services 
        /// <summary>
        /// Supplies the base URI, user, activation token and authentication flag that nearly every
        /// method reads; like the other services here it is assigned only in the constructor.
        /// </summary>
        private ISettingsService settingsService;
        /// <summary>
        /// Reset at the start of each Authenticate and by ResetService, and handed to the native
        /// clients built in SetupNativeClient and DownloadFile, so cookies from a replaced session
        /// are dropped before signing in again.
        /// </summary>
        private ICookieStorageService cookiesService;
        private IStatisticsService statsService;
        private ITripSyncService tripSyncService;
        /// <summary>
        /// Used, together with Navigation below, only by CheckPlannedMaintenanceAsync to create and
        /// show the scheduled maintenance popup.
        /// </summary>
        private GARTEDORPageLocator pageLocator;

        INavigationService Navigation;
        #endregion Services

        /// <summary>
        /// The models use Newtonsoft attributes and get-only members, so Refit reads and writes
        /// them with Newtonsoft.Json.
        /// </summary>
        private static readonly RefitSettings refitSettings = new RefitSettings(new NewtonsoftJsonContentSerializer());

        // Shared APIs.
        private static IKDSPingApi PingApi;
        /// <summary>
        /// BaseApi uses a client with the shared cookie store and serves sign-in and activation,
        /// while PingApi and MaintenanceApi use clients without it; all three are rebuilt by every
        /// constructor run and by TokenAccessActivation.
        /// </summary>
        private static IKDSBaseApi BaseApi;
        /// <summary>
        /// NeoApi and the clients below are created only while null, so they keep the Neo API URL
        /// that was current when first built until ResetService clears them.
        /// </summary>
        private static IKDSNeoApi NeoApi;

        private static IKDSNeoTraveleApi NeoTraveleApi;
        private static IKDSNeoExpenseApi NeoExpenseApi;
        private static IKDSNeoNotificationsApi NeoNotificationsApi;
        private static IKDSMaintenanceApi MaintenanceApi;
        /// <summary>
        /// Interpolated once when the instance is created, so every debug line logged with it
        /// carries that construction time rather than the time of the call.
        /// </summary>
        private String ApiCallDebugMessage = $"Attempting Api call - {DateTime.Now}";

        /// <summary>
        /// With WaitAndRetryAsync this allows up to three activation attempts in
        /// TokenAccessActivation: the first try plus two retries, one second apart.
        /// </summary>
        private const int maxAuthenticationRetries = 2;
        /// <summary>
        /// UploadToken makes at most this many attempts in total, with no delay between them.
        /// </summary>
        private const int maxTokenUploadRetries = 3;
        /// <summary>
        /// Static and shared by every call; each constructor run replaces them, and the two
        /// retrying policies call Authenticate on the instance that created them before each retry.
        /// </summary>
        private static AsyncRetryPolicy noRetryAuthorisationEnsuringPolicy, singleRetryAuthorisationEnsuringPolicy, multipleRetryAuthorisationEnsuringPolicy;
        
        /// <summary>
        /// Matches the script tag of the expense UI page and captures the path prefix in front of
        /// /expense/scripts/app.js; that prefix must end in an underscore followed by a four-part
        /// number whose last part is 0.
        /// </summary>
        private static Regex pattern = new Regex("type=\"text/javascript\" src=\"(.*_\\d+\\.\\d+\\.\\d+\\.0)/expense/scripts/app.js");
        /// <summary>
        /// Set when Authenticate is called without stored authentication or when sign-in, CSRF
        /// initialisation or Authenticate fails, and cleared only after a complete Authenticate;
        /// Start and OnNetworkStatusChanged read it to decide whether to try again.
        /// </summary>
        private bool needsReAuth;
        /// <summary>
        /// Holds the CSRF token together with its computed expiry; IsTokenInvalid and GetValidCSRF
        /// read it, Authenticate replaces or clears it, and ResetService clears it.
        /// </summary>
        private InitializationInfoModel csrfToken;

        public bool IsConnected { get; set; }
        public bool IsAuthenticating { get; set; }

        /// <summary>
        /// Filled from the maintenance JSON and broadcast with MSG_APP_MAINTENANCE.
        /// </summary>
        private DateTime MaintenanceEndDate { get; set; }

        /// <summary>
        /// The expense UI page address with culture and mobile flags, built by GetNeoUIPath.
        /// </summary>
        private Uri NeoUIUri { get; set; }

        public RestClientServiceTypes CurrentClientServiceType { get; set; } = RestClientServiceTypes.Prod;
        /// <summary>
        /// A plain HttpClient rather than a configured native client; it is created per instance,
        /// reused to fetch the expense UI page, and handed to GetTripImageJSON.
        /// </summary>
        private readonly HttpClient NeoUIWebClient = new HttpClient();

        /// <summary>
        /// Subscribes to connectivity changes, resolves the services, builds the three base clients
        /// and then the secondary ones. SetupSecondaryAPIs returns early if no Neo API URL is
        /// stored yet. The retry policies are created last.
        /// </summary>
        public RestClientProdService()
        {
            this.needsReAuth = false;
            // The handler re-reads NetworkAccess through HasInternetConnection instead of using
            // the event arguments.
            Connectivity.ConnectivityChanged += (sender, args) => OnNetworkStatusChanged(sender, HasInternetConnection());
            this.IsConnected = HasInternetConnection();

            this.cookiesService = App.Container.Resolve<ICookieStorageService>();
            this.settingsService = App.Container.Resolve<ISettingsService>();
            this.statsService = App.Container.Resolve<IStatisticsService>();
            this.IsAuthenticating = false;
            this.pageLocator = App.Container.Resolve<GARTEDORPageLocator>();
            this.Navigation = App.Container.Resolve<INavigationService>();

            // Only BaseApi shares the cookie store; ping and maintenance requests are sent without
            // session cookies.
            PingApi = RestService.For<IKDSPingApi>(SetupNativeClient(GartedorAPI.Base, useCookieService: false), refitSettings);
            BaseApi = RestService.For<IKDSBaseApi>(SetupNativeClient(GartedorAPI.Base, useCookieService: true), refitSettings);
            MaintenanceApi = RestService.For<IKDSMaintenanceApi>(SetupNativeClient(GartedorAPI.NeoMaintenance, useCookieService: false), refitSettings);
            SetupSecondaryAPIs();
            SetupRetryPolicies();
        }

        #region Trip

        /// <summary>
        /// Downloads the expense UI page, extracts the versioned path from its script tag and
        /// stores it as NeoUIHomeURL, which GetTripImagePath prefixes to every trip image. City
        /// image data is loaded only when the pattern matches; no match clears NeoUIHomeURL. It
        /// returns quietly when offline or without a Neo URL, and it records every exception
        /// instead of throwing, since SetupSecondaryAPIs starts it without awaiting.
        /// </summary>
        private async Task GetNeoUIPath() {

            if (string.IsNullOrEmpty(settingsService?.User?.NeoUrl) || !IsConnected) {
                return;
            }

            try {

                // The culture parameter is the two-letter ISO language of the current culture, so
                // a device set to French sends culture=fr.
                NeoUIUri = new Uri((settingsService.User.NeoExpenseUrl + $"#expenseboxes?culture={CultureInfo.CurrentCulture.TwoLetterISOLanguageName}&isRunningFromMobileApplication=true").GetUrlWithoutOldNavbar());

                string val = null;

                var webContent = await NeoUIWebClient.GetStringAsync(NeoUIUri);
                Match match = pattern.Match(webContent);

                if (match.Success) {
                    val = match.Groups[1].Value;
                    // Group 1 is the path prefix up to and including the four-part number, without
                    // the trailing /expense/scripts/app.js.
                    settingsService.UserSettings.NeoUIHomeURL = val;
                    await settingsService.GetTripImageJSON(NeoUIWebClient);
                }
                else {
                    settingsService.UserSettings.NeoUIHomeURL = null;
                }
            }
            catch(WebException ex) {
                statsService.RecordException("RestClientProdService.GetNeoUIPath", ex, true);
            }
            catch (Exception ex) {
                statsService.RecordException("RestClientProdService.GetNeoUIPath", ex, true);
            }
        }

        /// <summary>
        /// Gives each trip an ImageName. It prefers a city image for the end location of the first
        /// air, flight, rail, train, hotel or generic-hotel service, and falls back to the trip's
        /// first service of any type. Trips are changed in place and returned in the same order;
        /// with no image data or an empty list, the input comes back untouched.
        /// </summary>
        private async Task<List<TripModel>> GetImagesForTrips(List<TripModel> trips) {
            if (settingsService.TripImagesData == null || trips.Count == 0) {
                return trips;
            }

            var tripsWithImages = new List<TripModel>();
            var cityImages = settingsService.TripImagesData;

            // The trip's own service order decides which service is used, not the order of this
            // list: a hotel listed before a flight in the trip is chosen.
            var prioritizedServices = new List<ServiceType>() { ServiceType.Air, ServiceType.Flight, ServiceType.Rail, ServiceType.Train, ServiceType.Hotel, ServiceType.GenericHotel };

            foreach (var trip in trips) {
                var prioritizedService = trip.Services.Where(candidateService => prioritizedServices.Contains(candidateService.TypeEnum)).FirstOrDefault() ?? trip.Services.FirstOrDefault();

                if (prioritizedService != null) {
                    // Both the address and each city name are lowercased, so matching is a
                    // case-insensitive substring test combined with an exact country code
                    // comparison.
                    string prioritizedCityName = prioritizedService.EndLocation.Address.ToLower();
                    string countryCode = prioritizedService.EndLocation.CountryCode;

                    // The loop does not stop at the first hit, so when several entries match, the
                    // last one in TripImagesData wins.
                    foreach (var cityImage in cityImages) {
                        if (prioritizedCityName.Contains(cityImage.City.ToLower()) && countryCode == cityImage.CountryCode) {
                            trip.ImageName = GetTripImagePath(cityImage.File);
                        }
                    }
                }

                // The fallback spreads trips over four generic pictures by Id: Id 10 gives 10 % 4
                // = 2, plus 1, so generic3.webp.
                if (string.IsNullOrEmpty(trip.ImageName)) {
                    var genericIndex = (trip.Id % 4) + 1;
                    trip.ImageName = GetTripImagePath($"generic{genericIndex}.webp");
                }

                tripsWithImages.Add(trip);
            }
            return tripsWithImages;
        }

        /// <summary>
        /// Builds the path under NeoUIHomeURL; while GetNeoUIPath has not set it, the null
        /// concatenates as empty and the result starts with /home/images/cities/.
        /// </summary>
        private string GetTripImagePath(string file) {
            return settingsService.UserSettings.NeoUIHomeURL + "/home/images/cities/" + file;
        }
        #endregion Trip
        /// <summary>
        /// Creates the Neo, travel and expense clients only when a Neo API URL is stored and only
        /// for those still null, so repeated calls, as Authenticate makes, keep the existing
        /// clients. Every call that gets past the URL check also starts a new background
        /// GetNeoUIPath run without awaiting it.
        /// </summary>
        private void SetupSecondaryAPIs()
        {
            if (string.IsNullOrEmpty(settingsService?.User?.NeoApiUrl))
            {
                return;
            }

            if (NeoApi is null)
            {
                NeoApi = RestService.For<IKDSNeoApi>(SetupNativeClient(GartedorAPI.Neo), refitSettings);
            }

            if (NeoTraveleApi is null)
            {
                NeoTraveleApi = RestService.For<IKDSNeoTraveleApi>(SetupNativeClient(GartedorAPI.NeoTravel), refitSettings);
            }

            if (NeoExpenseApi is null)
            {
                NeoExpenseApi = RestService.For<IKDSNeoExpenseApi>(SetupNativeClient(GartedorAPI.NeoExpense), refitSettings);
            }

            _ = Task.Run(async () => await GetNeoUIPath());

        }

        /// <summary>
        /// Same lazy pattern for the notifications client, which only UploadToken needs.
        /// </summary>
        private void SetupNotificationsAPI()
        {
            if (string.IsNullOrEmpty(settingsService?.User?.NeoApiUrl))
            {
                return;
            }

            if (NeoNotificationsApi is null)
            {
                NeoNotificationsApi = RestService.For<IKDSNeoNotificationsApi>(SetupNativeClient(GartedorAPI.NeoNotifications), refitSettings);
            }
        }

        /// <summary>
        /// Maps an API to its root address. Base uses the settings base URI, the four Neo clients
        /// share the user's Neo API URL, and maintenance uses only the base URI's scheme and
        /// authority. Any other value yields null.
        /// </summary>
        private Uri GetBaseUri(GartedorAPI api)
        {
            Uri uri = null;

            switch (api)
            {
                case GartedorAPI.Base:
                    uri = this.settingsService.BaseURI;
                    break;
                case GartedorAPI.Neo:
                case GartedorAPI.NeoTravel:
                case GartedorAPI.NeoExpense:
                case GartedorAPI.NeoNotifications:
                    // new Uri throws if NeoApiUrl is not a valid URI string; the setup methods
                    // that reach this case have already checked that it is non-empty.
                    uri = new Uri(this.settingsService.User.NeoApiUrl);
                    break;
                case GartedorAPI.NeoMaintenance:
                    uri = GetMaintenanceUri();
                    break;
            }

            return uri;
        }

        /// <summary>
        /// Keeps only the scheme, host and port of the base URI and drops its path; a missing or
        /// relative base URI gives null.
        /// </summary>
        private Uri GetMaintenanceUri() {
            Uri uri = null;
            Uri baseUri = settingsService.BaseURI;

            if (baseUri != null && baseUri.IsAbsoluteUri) {
                Uri.TryCreate($"{baseUri.Scheme}://{baseUri.Authority}", UriKind.RelativeOrAbsolute, out uri);
            }

            return uri;
        }

        /// <summary>
        /// Returns null when the root is missing or relative. The CSRF token is supplied as a
        /// delegate to GetValidCSRF rather than as a value. useCookieService chooses whether the
        /// client uses the shared cookie store.
        /// </summary>
        private HttpClient SetupNativeClient(GartedorAPI api, Boolean useCookieService = true)
        {
            var baseUri = GetBaseUri(api);

            if(baseUri is null || !baseUri.IsAbsoluteUri)
            {
                return null;
            }

            return
                App.Container.Resolve<IKDSHttpClient>().ConfiguredNativeClient(
                     () => GetValidCSRF(),
                     this.cookiesService,
                     baseUri, useCookieService);
        }

        /// <summary>
        /// Builds the three shared policies. They handle only ApiException, and the retrying ones
        /// only when IsUnauthorized matches; under ExecuteAndCaptureAsync any exception the policy
        /// does not handle is not captured and propagates to the caller.
        /// </summary>
        private void SetupRetryPolicies()
        {
            // Zero retries: a failing ApiException is captured into the policy result rather than
            // thrown, so SendCalendarSlice can map it to a status.
            noRetryAuthorisationEnsuringPolicy = Policy
                .Handle<ApiException>()
                .RetryAsync(0);

            // Retry Policies
            singleRetryAuthorisationEnsuringPolicy = Policy.Handle<ApiException>(ex => IsUnauthorized(ex)).RetryAsync(1, onRetryAsync: async (exception, retryCount) =>
            {
                // Before the retry runs, a new sign-in replaces cookies and the CSRF token; with
                // RetryAsync(1) the wrapped call runs at most twice.
                ConsoleDebug(exception, retryCount);
                _ = await this.Authenticate();
            });

            multipleRetryAuthorisationEnsuringPolicy = Policy.Handle<ApiException>(ex => IsUnauthorized(ex)).RetryAsync(2, onRetryAsync: async (exception, retryCount) =>
            {
                // Same behaviour with two retries, so up to three attempts and two
                // re-authentications; the supervisor and expense count calls use it.
                ConsoleDebug(exception, retryCount);
                _ = await this.Authenticate();
            });
        }

        /// <summary>
        /// Called on each retry but has an empty body, so it has no effect on the retry.
        /// </summary>
        [SuppressMessage("Minor Code Smell", "S1186:Methods should not be empty", Justification = "Console debugger")]
        private static void ConsoleDebug(Exception exception, int retryCount) {
        }

        /// <summary>
        /// Network connection changed handler
        /// </summary>
        private async void OnNetworkStatusChanged(object sender, Boolean isConnected)
        {
            // The new state is stored first so that SignIn and InitializeCSRF, which check
            // IsConnected, see it during the re-authentication below.
            IsConnected = isConnected;

            // Attempt a reconnection if necessary
            if (isConnected && needsReAuth)
            {
                _ = await this.Authenticate();
            }
        }

        public void Start()
        {
            // If reauthorisation needed
            if (needsReAuth)
            {
                // Starts the retry in the background without awaiting it; when needsReAuth is
                // false, Start does nothing.
                _ = Task.Factory.StartNew(async () => await this.Authenticate());
            }
        }

        private Boolean NeedsReauthentication(Exception ex)
        {
            // True for either Unauthorized or Forbidden, using the message-text checks below.
            return IsUnauthorized(ex) || IsForbidden(ex);
        }

        private Boolean IsUnauthorized(Exception ex)
        {
            // These checks look for the status name, such as the word Unauthorized, in the
            // exception message rather than reading a status code, so they accept any exception
            // type.
            return ex.Message.Contains(HttpStatusCode.Unauthorized.ToString());
        }

        private Boolean IsForbidden(Exception ex)
        {
            return ex.Message.Contains(HttpStatusCode.Forbidden.ToString());
        }

        private Boolean IsGone(Exception ex)
        {
            return ex.Message.Contains(HttpStatusCode.Gone.ToString());
        }

        private Boolean HasNoContent(HttpResponseMessage httpResponseMessage)
        {
            // Unlike the message checks above, this check and ServiceUnavailable read the status
            // code directly.
            return httpResponseMessage.StatusCode.Equals(HttpStatusCode.NoContent);
        }

        private Boolean ServiceUnavailable(ApiException ex)
        {
            return ex.StatusCode.Equals(HttpStatusCode.ServiceUnavailable);
        }

        private Boolean HasInternetConnection()
        {
            // Only full internet access counts; constrained or local-only access is treated as
            // offline.
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        private async Task CheckMaintenanceAsync()
        {
            // Runs after sign-in reports Unavailable. It does nothing unless the user is flagged
            // as authenticated, then clears that flag before calling the maintenance endpoint and
            // broadcasts the end date. If the JSON has no maintenance object, maintenanceModel is
            // null, the dereference throws, and the exception is logged and recorded so no message
            // is sent.
            if (!settingsService.IsAuthenticated)
            {
                return;
            }
            try
            {
                settingsService.IsAuthenticated = false;
                IsAuthenticating = false;
                // If Unauthorised, cookie stays alive, thus triggering persistent login.
                // Should set IsAuthenticated to false in cases like these to avoid concurrency issues.
                var content = await MaintenanceApi.GetMaintenanceJSON();

                // The body must be a JSON object; anything else makes JObject.Parse throw into the
                // catch.
                JToken jsonToken = JObject.Parse(content);
                MaintenanceModel maintenanceModel = jsonToken.SelectToken("maintenance")?.ToObject<MaintenanceModel>();

                MaintenanceEndDate = maintenanceModel.EndDate;
                // Subscribers receive this service instance and the end date.
                MessagingCenter.Send(this, "MSG_APP_MAINTENANCE", MaintenanceEndDate);
            }
            catch (Exception ex)
            {
                App.Logger.Error("RestClientProdService.CheckMaintenanceAsync", ex.Message);
                statsService.RecordException("RestClientProdService.CheckMaintenanceAsync", ex, true);
            }
        }

        /// <summary>
        ///  Check if any maintenance is scheduled and show notification
        /// </summary>
        public async Task<bool> CheckPlannedMaintenanceAsync() {
            // Returns false when not authenticated or when anything throws. True means the home
            // settings were read, whether or not a popup was shown.
            if (!settingsService.IsAuthenticated) {
                return false;
            }

            try {
                var content = await NeoApi.GetHomeSettings(settingsService.User.Id);
                var backOfficeNotificationsModel = JsonConvert.DeserializeObject<BackOfficeNotificationsModel>(content);
                // Only the first notification whose message contains maintenance in any letter
                // case is shown; a null Message throws and ends in the catch.
                var notification = backOfficeNotificationsModel?.BackOfficeNotifications?.FirstOrDefault(n => n.Message.ToLower().Contains("maintenance"));

                if (notification != null) {
                    var popupView = pageLocator.CreateViewModel<ScheduledMaintenancePopupViewModel>();
                    popupView.BackOfficeNotification = notification;
                    await Navigation.ShowPopupAsync(popupView);
                }
                return true;
            }
            catch (Exception ex) {
                App.Logger.Error("RestClientProdService.CheckPlannedMaintenanceAsync", ex.Message);
                statsService.RecordException("RestClientProdService.CheckPlannedMaintenanceAsync", ex, true);
                return false;
            }
        }

        public async Task<bool> HideScheduledMaintenancePopup(BackOfficeNotification backOfficeNotification) {
            try {
                // Hides just this one notification id; the result is true unless the call throws.
                var hible = new HiddenNotifications { Ids = new string[] { backOfficeNotification.Id } };
                await NeoApi.HideNotification(hible);
                return true;
            }
            catch (Exception ex) {
                App.Logger.Error("RestClientProdService.HideScheduledMaintenancePopup", ex.Message);
                statsService.RecordException("RestClientProdService.HideScheduledMaintenancePopup", ex, true);
                return false;
            }
        }

        /// <summary>
        /// Returns true if Response is successful and no Error in RT
        /// </summary>
        private bool IsUploadSuccess(HttpResponseMessage responseMessage)
        {
            // Success needs a 2xx status and a body containing the text true anywhere; the body is
            // read by blocking on the task's Result.
            return responseMessage.IsSuccessStatusCode && responseMessage.Content.ReadAsStringAsync().Result.Contains("true");
        }

        #region IRestClientService Implementation

        Boolean ConnectedAndActivated
        {
            get
            {
                // Gates most data calls: the device must be online and activation must be
                // completed.
                return IsConnected && (settingsService.ActivationState == ActivationState.Completed);
            }
        }

        public Boolean IsTokenInvalid
        {
            get
            {
                // The token counts as invalid when it is absent, has an empty value, or its
                // computed expiry is at or before the current time, which makes GetValidCSRF
                // re-authenticate.
                return csrfToken is null || String.IsNullOrEmpty(csrfToken.SecurityTokenValue) || csrfToken.SpeculativeSafeSecurityTokenExpirationDate <= DateTime.Now;
            }
        }

        /// <summary>
        /// Pings the service to see if it is reachable.
        /// </summary>
        /// <returns>True if reachable, otherwise false</returns>
        public async Task<Boolean> Ping()
        {
            return await Ping(CancellationToken.None);
        }

        public async Task<RestResponseModel<TokenModel>> TokenAccessActivation(ActivationModel activationModel)
        {
            return await TokenAccessActivation(activationModel, CancellationToken.None);
        }

        /// <summary>
        /// Activates the device with the given model, retrying up to twice one second apart when a
        /// failure reads as Unauthorized. When the policy captures a failure, the final exception
        /// is checked for Forbidden, then Gone, and otherwise reported as Error.
        /// </summary>
        public async Task<RestResponseModel<TokenModel>> TokenAccessActivation(ActivationModel activationModel, CancellationToken cancellationToken)
        {
            // Cancellation is checked only before any work starts; the token is not passed on to
            // the call.
            if (cancellationToken.IsCancellationRequested)
            {
                return new RestResponseModel<TokenModel>(GARTEDORRestStatus.Error);
            }

            App.Logger.Debug("RestClientService.TokenAccessActivation", ApiCallDebugMessage);

            var policyResult =
                await
                    Policy
                    .Handle<ApiException>(ex => IsUnauthorized(ex))
                    .WaitAndRetryAsync(maxAuthenticationRetries,
                        retryAttempt => TimeSpan.FromSeconds(1),
                        (ex, retryCount) =>
                        {
                            App.Logger.Error("RestClientService.TokenAccessActivation", ex.Message);
                        })
                       .ExecuteAndCaptureAsync(async () =>
                       {
                           // The three base clients are rebuilt on every attempt so that they use
                           // the BaseURI held in settings at that moment.
                           PingApi = RestService.For<IKDSPingApi>(SetupNativeClient(GartedorAPI.Base, useCookieService: false), refitSettings);
                           BaseApi = RestService.For<IKDSBaseApi>(SetupNativeClient(GartedorAPI.Base, useCookieService: true), refitSettings);
                           MaintenanceApi = RestService.For<IKDSMaintenanceApi>(SetupNativeClient(GartedorAPI.NeoMaintenance, useCookieService: false), refitSettings);
                           TokenModel tokenModel = await BaseApi.TokenAccessActivation(activationModel);
                           // A successful activation also marks the service as connected.
                           IsConnected = true;
                           return new RestResponseModel<TokenModel>(tokenModel);
                       });

            if (policyResult.Outcome == OutcomeType.Successful)
            {
                return policyResult.Result;
            }

            Exception ex = policyResult.FinalException;
            if (IsForbidden(ex))
            {
                return new RestResponseModel<TokenModel>(GARTEDORRestStatus.Forbidden);
            }

            if (IsGone(ex))
            {
                return new RestResponseModel<TokenModel>(GARTEDORRestStatus.Gone);
            }

            return new RestResponseModel<TokenModel>(GARTEDORRestStatus.Error);
        }

        #region Security Token Handling
        private async Task<String> GetValidCSRF()
        {
            // Returns the cached token, running a full Authenticate first when the token is
            // missing or expired; if that also fails, the result is an empty string rather than
            // null.
            if (IsTokenInvalid)
            {
                _ = await Authenticate();
            }

            return csrfToken?.SecurityTokenValue ?? String.Empty;
        }
        #endregion Security Token Handling
        public async Task<RestResponseModel<bool>> Authenticate()
        {
            return await Authenticate(CancellationToken.None);
        }

        /// <summary>
        /// Runs the full sign-in. It resets cookies, signs in with the stored activation token,
        /// stores the returned user settings and builds the Neo clients. It then fetches a new CSRF
        /// token and, when a password or PIN is stored and the user may use Neo, merges in the
        /// server-side user settings. A failing step sets needsReAuth and returns that step's
        /// status, except that Unavailable triggers the maintenance check. Exceptions are recorded
        /// and returned as Error, and IsAuthenticating is cleared in finally on every path.
        /// </summary>
        public async Task<RestResponseModel<bool>> Authenticate(CancellationToken cancellationToken)
        {
            if (!settingsService.IsAuthenticated)
            {
                // Without stored authentication there is nothing to sign in with; the flag lets a
                // later Start or network change try again.
                needsReAuth = true;
                return new RestResponseModel<bool>(GARTEDORRestStatus.NoConnection);
            }

            try
            {
                this.IsAuthenticating = true;
                // Cookies are dropped first so that sign-in does not reuse the session being
                // replaced.
                this.cookiesService.Reset();

                RestResponseModel<UserSettingsModel> signInResponse = await this.SignIn(settingsService.GetActivationToken());

                if (signInResponse.Status != GARTEDORRestStatus.Ok)
                {
                    if (signInResponse.Status == GARTEDORRestStatus.Unavailable)
                    {
                        await this.CheckMaintenanceAsync();
                    }
                    else
                    {
                        needsReAuth = true;
                        // The secondary clients are still set up from whatever user data is
                        // stored, so the Neo clients can exist even after a failed sign-in.
                        this.SetupSecondaryAPIs();
                    }
                    return new RestResponseModel<bool>(signInResponse.Status, signInResponse.Message);
                }

                settingsService.UserSettings = signInResponse.Data;

                var user = settingsService.UserSettings.User;

                if (user != null)
                {
                    // Supervision is true when the user is a supervisor, a delegate or a
                    // substitute.
                    settingsService.UserSettings.HasSupervision = (user.IsSupervisor || user.IsDelegate || user.IsSubstitute);
                }

                // Must run before InitializeCSRF, which calls NeoApi; if NeoApi was never created
                // because no Neo API URL is known, that call throws inside InitializeCSRF and
                // comes back as Error.
                this.SetupSecondaryAPIs();

                RestResponseModel<InitializationInfoModel> csrfResponse = await this.InitializeCSRF();

                if (csrfResponse.Status != GARTEDORRestStatus.Ok)
                {
                    // Clearing the token keeps IsTokenInvalid true, so the next GetValidCSRF tries
                    // again.
                    csrfToken = null;

                    needsReAuth = true;
                    return new RestResponseModel<Boolean>(csrfResponse.Status, csrfResponse.Message);
                }

                // CalculateExpiration produces the expiry that IsTokenInvalid compares with the
                // current time.
                csrfToken = csrfResponse.Data.CalculateExpiration();

                if (!String.IsNullOrEmpty(settingsService.Password) || !String.IsNullOrEmpty(settingsService.Pin))
                {
                    if (settingsService.User.CanUseNeo || settingsService.User.CanUseNeoExpense)
                    {
                        var result = await GetUserSettings(new UserSettingsRequest() { UserId = settingsService.User.Id });
                        if (result.Status == GARTEDORRestStatus.Ok && result.Data != null) {
                            // The raw JSON string returned by GetUserSettings is merged into the
                            // stored settings, persisted, and its analytics configuration applied.
                            settingsService.UserSettings.UpdateWith(result.Data.ToString());
                            settingsService.PersistNeoUserSettings(settingsService.UserSettings);
                            settingsService?.Analytics?.ConfigureAnalytics(settingsService.UserSettings.AnalyticsConfig);
                        }
                    }
                }

                // Statistics start only after every earlier step has succeeded.
                this.statsService.Start();

                needsReAuth = false;
                this.IsAuthenticating = false;
                return new RestResponseModel<bool>(true);
            }
            catch (Exception ex)
            {
                App.Logger.Error("RestClientProdService.Authenticate", ex.Message);
                statsService.RecordException("RestClientProdService.Authenticate", ex, true);
                needsReAuth = true;
                return new RestResponseModel<bool>(GARTEDORRestStatus.Error, ex.Message);
            }
            finally
            {
                this.IsAuthenticating = false;
            }

        }

        private async Task<RestResponseModel<UserSettingsModel>> SignIn(TokenModel tokenModel)
        {
            return await SignIn(tokenModel, CancellationToken.None);
        }

        /// <summary>
        /// Returns NoConnection when offline and maps a 503 to Unavailable, which Authenticate
        /// turns into a maintenance check. A message containing Forbidden broadcasts
        /// MSG_APP_PERFORM_RESET and returns Forbidden. Any other failure is recorded and returned
        /// as Error.
        /// </summary>
        private async Task<RestResponseModel<UserSettingsModel>> SignIn(TokenModel tokenModel, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new RestResponseModel<UserSettingsModel>(GARTEDORRestStatus.Error, "Cancelled");
            }

            if (!IsConnected)
            {
                return new RestResponseModel<UserSettingsModel>(GARTEDORRestStatus.NoConnection);
            }

            try
            {
                App.Logger.Debug("RestClientProdService.SignIn", ApiCallDebugMessage);

                UserSettingsModel model = await BaseApi.SignIn(tokenModel);

                return new RestResponseModel<UserSettingsModel>(model);
            }
            catch (ApiException ex) when (ServiceUnavailable(ex))
            {
                // The filter reads the real status code, so only a 503 ApiException takes this
                // branch, and it is not recorded as an exception.
                return new RestResponseModel<UserSettingsModel>(GARTEDORRestStatus.Unavailable, ex.Message);
            }
            catch (Exception ex)
            {
                App.Logger.Error("RestClientProdService.SignIn", ex.Message);
                statsService.RecordException("RestClientProdService.SignIn", ex, true);
                if (IsForbidden(ex))
                {
                    MessagingCenter.Send(this, "MSG_APP_PERFORM_RESET");
                    return new RestResponseModel<UserSettingsModel>(GARTEDORRestStatus.Forbidden, ex.Message);
                }
                return new RestResponseModel<UserSettingsModel>(GARTEDORRestStatus.Error, ex.Message);
            }
        }

        private async Task<RestResponseModel<InitializationInfoModel>> InitializeCSRF()
        {
            return await InitializeCSRF(CancellationToken.None);
        }

        /// <summary>
        /// Fetches the CSRF token through NeoApi without a retry policy; failures become Forbidden
        /// or Error based on the message text.
        /// </summary>
        private async Task<RestResponseModel<InitializationInfoModel>> InitializeCSRF(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new RestResponseModel<InitializationInfoModel>(GARTEDORRestStatus.Error, "Cancelled");
            }

            if (!IsConnected)
            {
                return new RestResponseModel<InitializationInfoModel>(GARTEDORRestStatus.NoConnection);
            }

            try
            {
                App.Logger.Debug("RestClientProdService.InitializeCSRF", ApiCallDebugMessage);

                InitializationInfoModel initializationInfoModel = await NeoApi.InitializeCSRF();

                return new RestResponseModel<InitializationInfoModel>(initializationInfoModel);
            }
            catch (Exception ex)
            {
                App.Logger.Error("RestClientProdService.InitializeCSRF", ex.Message);
                statsService.RecordException("RestClientProdService.InitializeCSRF", ex, true);
                return new RestResponseModel<InitializationInfoModel>(IsForbidden(ex) ? GARTEDORRestStatus.Forbidden : GARTEDORRestStatus.Error, ex.Message);
            }
        }

        public async Task<RestResponseModel<UICustomizationSettingsModel>> GetUICustomizationSettings()
        {
            return await GetUICustomizationSettings(CancellationToken.None);
        }

        /// <summary>
        /// Checks only IsConnected, not activation, and returns Error early if NeoApi has not been
        /// built yet.
        /// </summary>
        public async Task<RestResponseModel<UICustomizationSettingsModel>> GetUICustomizationSettings(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new RestResponseModel<UICustomizationSettingsModel>(GARTEDORRestStatus.Error, "Cancelled");
            }

            if (!IsConnected)
            {
                return new RestResponseModel<UICustomizationSettingsModel>(GARTEDORRestStatus.NoConnection);
            }

            if (NeoApi is null)
            {
                return new RestResponseModel<UICustomizationSettingsModel>(GARTEDORRestStatus.Error);
            }

            try
            {
                App.Logger.Debug("RestClientProdService.GetUICustomizationSettings", ApiCallDebugMessage);

                UICustomizationSettingsModel uiCustomizationSettingsModel = await NeoApi.GetUICustomizationSettings(settingsService.User.Id);

                return new RestResponseModel<UICustomizationSettingsModel>(uiCustomizationSettingsModel);
            }
            catch (Exception ex)
            {
                App.Logger.Error("RestClientProdService.GetUICustomizationSettings", ex.Message);
                statsService.RecordException("RestClientProdService.GetUICustomizationSettings", ex, true);
                return new RestResponseModel<UICustomizationSettingsModel>(IsForbidden(ex) ? GARTEDORRestStatus.Forbidden : GARTEDORRestStatus.Error, ex.Message);
            }
        }

        public async Task<RestResponseModel<IList<CalendarSliceModel>>> GetCalendarSliceChecksums(string slices)
        {
            return await GetCalendarSliceChecksums(slices, CancellationToken.None);
        }

        /// <summary>
        /// Fetches the slice checksums, which arrive keyed by slice, and returns them as a list. A
        /// 401 leads to one re-authentication and one more attempt.
        /// </summary>
        public async Task<RestResponseModel<IList<CalendarSliceModel>>> GetCalendarSliceChecksums(string slices, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new RestResponseModel<IList<CalendarSliceModel>>(GARTEDORRestStatus.Error, "Cancelled");
            }

            if (!ConnectedAndActivated)
            {
                return new RestResponseModel<IList<CalendarSliceModel>>(GARTEDORRestStatus.NoConnection);
            }

            App.Logger.Debug("RestClientService.GetCalendarSliceChecksums", ApiCallDebugMessage);

            // Encapsulate call in policy
            var policyResult =
                await
                    singleRetryAuthorisationEnsuringPolicy
                        .ExecuteAndCaptureAsync(async () =>
                        {
                            var checksums = await NeoExpenseApi.GetCalendarSliceChecksums(settingsService.User.Id, slices);

                            foreach (var pair in checksums)
                            {
                                // Each value takes its dictionary key, so a slice returned under
                                // key k gets Key k; SendCalendarSlice later sends slice.Key back
                                // with the slice.
                                pair.Value.Key = pair.Key;
                            }

                            return new RestResponseModel<IList<CalendarSliceModel>>(checksums.Select(entry => entry.Value).ToList());
                        });

            if (policyResult.Outcome == OutcomeType.Successful)
            {
                return policyResult.Result;
            }

            return new RestResponseModel<IList<CalendarSliceModel>>(IsForbidden(policyResult.FinalException) ? GARTEDORRestStatus.Forbidden : GARTEDORRestStatus.Error, policyResult.FinalException.Message);
        }

        public async Task<RestResponseModel<bool>> SendCalendarSlice(CalendarSliceModel slice)
        {
            return await SendCalendarSlice(slice, CancellationToken.None);
        }

        /// <summary>
        /// Uses the no-retry policy, so a 401 is not followed by re-authentication; a captured
        /// exception is mapped to Forbidden or Error.
        /// </summary>
        public async Task<RestResponseModel<bool>> SendCalendarSlice(CalendarSliceModel slice, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new RestResponseModel<bool>(GARTEDORRestStatus.Error, "Cancelled");
            }

            if (!ConnectedAndActivated)
            {
                return new RestResponseModel<bool>(GARTEDORRestStatus.NoConnection);
            }

            App.Logger.Debug("RestClientService.SendCalendarSlice", ApiCallDebugMessage);

            // Encapsulate call in policy
            var policyResult =
                await
                    noRetryAuthorisationEnsuringPolicy
                        .ExecuteAndCaptureAsync(async () =>
                        {
                            await NeoExpenseApi.SendCalendarSlice(settingsService.User.Id, slice.Key, slice);

                            return new RestResponseModel<bool>(true);
                        });

            if (policyResult.Outcome == OutcomeType.Successful)
            {
                return policyResult.Result;
            }

            return new RestResponseModel<bool>(IsForbidden(policyResult.FinalException) ? GARTEDORRestStatus.Forbidden : GARTEDORRestStatus.Error, policyResult.FinalException.Message);
        }

        public async Task<RestResponseModel<bool>> SendErrorMetric(ErrorMetricModel errorMetric)
        {
            return await SendErrorMetric(errorMetric, CancellationToken.None);
        }

        public async Task<RestResponseModel<bool>> SendErrorMetric(ErrorMetricModel errorMetric, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new RestResponseModel<bool>(GARTEDORRestStatus.Error, "Cancelled");
            }

            if (!ConnectedAndActivated)
            {
                return new RestResponseModel<bool>(GARTEDORRestStatus.NoConnection);
            }

            App.Logger.Debug("RestClientService.SendErrorMetric", ApiCallDebugMessage);

            // Encapsulate call in policy
            HttpResponseMessage hrm = new HttpResponseMessage();

            // Success requires both a completed call and a 204 response; hrm starts as a new
            // HttpResponseMessage, which reports 200, so any status other than 204 falls through
            // to Error without an exception message.
            var policyResult =
                await
                    singleRetryAuthorisationEnsuringPolicy
                        .ExecuteAndCaptureAsync(async () =>
                        {
                            hrm = await NeoExpenseApi.SendErrorMetric(errorMetric);

                            return new RestResponseModel<bool>(true);
                        });

            if (policyResult.Outcome == OutcomeType.Successful && HasNoContent(hrm))
            {
                return policyResult.Result;
            }

            if (policyResult.FinalException is null)
            {
                return new RestResponseModel<bool>(GARTEDORRestStatus.Error);
            }

            return new RestResponseModel<bool>(IsForbidden(policyResult.FinalException) ? GARTEDORRestStatus.Forbidden : GARTEDORRestStatus.Error, policyResult.FinalException.Message);
        }

        public async Task<RestResponseModel<bool>> SendStatisticMetric(StatisticMetricModel statisticMetric)
        {
            return await SendStatisticMetric(statisticMetric, CancellationToken.None);
        }

        public async Task<RestResponseModel<bool>> SendStatisticMetric(StatisticMetricModel statisticMetric, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new RestResponseModel<bool>(GARTEDORRestStatus.Error, "Cancelled");
            }

            // When offline or not activated this returns Error rather than the NoConnection status
            // the other calls use.
            if (!ConnectedAndActivated)
            {
                return new RestResponseModel<bool>(GARTEDORRestStatus.Error);
            }

            App.Logger.Debug("RestClientService.SendStatisticMetric", ApiCallDebugMessage);

            // Encapsulate call in policy
            var policyResult =
                await
                    singleRetryAuthorisationEnsuringPolicy
                        .ExecuteAndCaptureAsync(async () =>
                        {
                            await NeoExpenseApi.SendStatisticMetric(statisticMetric);

                            return new RestResponseModel<bool>(true);
                        });

            if (policyResult.Outcome == OutcomeType.Successful)
            {
                return policyResult.Result;
            }

            return new RestResponseModel<bool>(IsForbidden(policyResult.FinalException) ? GARTEDORRestStatus.Forbidden : GARTEDORRestStatus.Error, policyResult.FinalException.Message);
        }

        public async Task<RestResponseModel<Byte[]>> DownloadFile(Uri fileUri)
        {
            // A null URI is rejected before the connectivity check.
            if (fileUri is null)
            {
                return new RestResponseModel<Byte[]>(GARTEDORRestStatus.Error);
            }

            if (!IsConnected)
            {
                return new RestResponseModel<Byte[]>(GARTEDORRestStatus.NoConnection);
            }

            App.Logger.Debug("RestClientService.DownloadFile", ApiCallDebugMessage);

            // Encapsulate call in policy
            var policyResult =
                await
                    singleRetryAuthorisationEnsuringPolicy
                        .ExecuteAndCaptureAsync(async () =>
                        {
                            try
                            {
                                // Cookies are shared only when the file's base domain equals the
                                // app's base domain, compared ignoring case; the client's base
                                // address is the file URI with its local path removed.
                                string baseReceiptDomain = fileUri.GetBaseDomain();
                                string baseUrl = fileUri.OriginalString.Replace(fileUri.LocalPath, String.Empty);

                                // The client is created for this one download and disposed at the
                                // end of the using block, unlike the shared API clients.
                                using (HttpClient nativeClient = App.Container.Resolve<IKDSHttpClient>().ConfiguredNativeClient(() => GetValidCSRF(), this.cookiesService, new Uri(baseUrl), baseReceiptDomain.Equals(this.settingsService.BaseURI.GetBaseDomain(), StringComparison.OrdinalIgnoreCase)))
                                {
                                    // Marks the request as coming from the mobile app.
                                    nativeClient.DefaultRequestHeaders.Add("GARTEDOR-Origin", "mobile");

                                    HttpResponseMessage response = await nativeClient.GetAsync(fileUri);

                                    if (!response.IsSuccessStatusCode)
                                    {
                                        return new RestResponseModel<Byte[]>(GARTEDORRestStatus.Error, response.ReasonPhrase);
                                    }

                                    Byte[] fileByteArray = await response.Content.ReadAsByteArrayAsync();

                                    return new RestResponseModel<byte[]>(fileByteArray);
                                }
                            }
                            catch (Exception ex)
                            {
                                App.Logger.Error("RestClientProdService.DownloadFile", ex.Message);
                                statsService.RecordException("RestClientProdService.DownloadFile", ex, true);
                                return new RestResponseModel<byte[]>(GARTEDORRestStatus.Error, ex.Message);
                            }
                            finally
                            {
                                // A generation-0 collection runs after each attempt, whether it
                                // succeeded or not.
                                GC.Collect(0);
                            }
                        });

            if (policyResult.Result.Status != GARTEDORRestStatus.Ok)
            {
                return new RestResponseModel<byte[]>(GARTEDORRestStatus.Error, policyResult.Result.Message);
            }

            return policyResult.Result;
        }

        public async Task<RestResponseModel<List<TripModel>>> GetTrips(TripRequest tripRequest)
        {
            // Requires a connection and completed activation, fetches trips for the requested
            // dates and statuses, and adds images to them. Failures the policy does not capture,
            // such as a null client or a null list, reach the outer catch and are returned as
            // Error.
            try {
                RestResponseModel<List<TripModel>> errorResponse = new RestResponseModel<List<TripModel>>(GARTEDORRestStatus.Error);

                if (!IsConnected) {
                    return new RestResponseModel<List<TripModel>>(GARTEDORRestStatus.NoConnection);
                }

                var activationState = settingsService.ActivationState;
                if (activationState != ActivationState.Completed) {
                    return errorResponse;
                }

                var policyResult =
                    await singleRetryAuthorisationEnsuringPolicy
                            .ExecuteAndCaptureAsync(async () => {

                                App.Logger.Debug("RestClientService.GetTrips", ApiCallDebugMessage);

                                // The trip and supervision status lists are converted to request
                                // strings by ListToWebString.
                                List<TripModel> trips = await NeoTraveleApi?.GetTrips(
                                tripRequest.UserId,
                                tripRequest.StartDateFormat,
                                tripRequest.EndDateFormat,
                                tripRequest.TripStatusList.ListToWebString(),
                                tripRequest.SupervisionStatusList.ListToWebString());

                                // No trips in request, no point trying to fetch images
                                if (trips.Any()) {
                                    trips = await GetImagesForTrips(trips);
                                }

                                return new RestResponseModel<List<TripModel>>() { Data = trips, Status = GARTEDORRestStatus.Ok };
                            });

                // A 401 that persists after the single retry is reported only as the generic Error
                // response.
                return policyResult.Outcome == OutcomeType.Successful ? policyResult.Result : errorResponse;
            }
            catch (Exception ex) {
                statsService.RecordException("RestClientProdService.GetTrips", ex, true);
                return new RestResponseModel<List<TripModel>>(GARTEDORRestStatus.Error);
            }
        }

        public async Task<RestResponseModel<SupervisorCountsModel>> GetSupervisorCounts()
        {
            return await GetSupervisorCounts(CancellationToken.None);
        }

        public async Task<RestResponseModel<SupervisorCountsModel>> GetSupervisorCounts(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new RestResponseModel<SupervisorCountsModel>(GARTEDORRestStatus.Error, "Cancelled");
            }

            if (!ConnectedAndActivated)
            {
                return new RestResponseModel<SupervisorCountsModel>(GARTEDORRestStatus.NoConnection);
            }

            App.Logger.Debug("RestClientService.GetSupervisorCounts", ApiCallDebugMessage);

            // Encapsulate call in policy
            var policyResult =
                await
                    multipleRetryAuthorisationEnsuringPolicy
                        .ExecuteAndCaptureAsync(async () =>
                        {
                            // At most three attempts, with a re-authentication before each retry;
                            // an empty body returns Error straight away because no exception is
                            // thrown.
                            String result = await NeoApi.GetSupervisorCounts(settingsService.User.Id);

                            if (!String.IsNullOrEmpty(result))
                            {
                                return new RestResponseModel<SupervisorCountsModel>() { Data = JsonConvert.DeserializeObject<SupervisorCountsModel>(result), Status = GARTEDORRestStatus.Ok };
                            }
                            else
                            {
                                return new RestResponseModel<SupervisorCountsModel>(GARTEDORRestStatus.Error);
                            }
                        });

            if (policyResult.Outcome == OutcomeType.Successful)
            {
                return policyResult.Result;
            }

            return new RestResponseModel<SupervisorCountsModel>(IsForbidden(policyResult.FinalException) ? GARTEDORRestStatus.Forbidden : GARTEDORRestStatus.Error, policyResult.FinalException.Message);
        }

        public async Task<RestResponseModel<ExpenseCountsModel>> GetExpenseCounts()
        {
            return await GetExpenseCounts(CancellationToken.None);
        }

        public async Task<RestResponseModel<ExpenseCountsModel>> GetExpenseCounts(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new RestResponseModel<ExpenseCountsModel>(GARTEDORRestStatus.Error, "Cancelled");
            }

            if (!ConnectedAndActivated)
            {
                return new RestResponseModel<ExpenseCountsModel>(GARTEDORRestStatus.NoConnection);
            }

            App.Logger.Debug("RestClientService.GetExpenseCounts", ApiCallDebugMessage);

            // Encapsulate call in policy
            var policyResult =
                await
                    multipleRetryAuthorisationEnsuringPolicy
                        .ExecuteAndCaptureAsync(async () =>
                        {
                            // Same pattern as the supervisor counts: up to three attempts, and an
                            // empty body returns Error without retrying.
                            String result = await NeoApi.GetExpenseCounts(settingsService.User.Id);

                            if (!String.IsNullOrEmpty(result))
                            {
                                return new RestResponseModel<ExpenseCountsModel>() { Data = JsonConvert.DeserializeObject<ExpenseCountsModel>(result), Status = GARTEDORRestStatus.Ok };
                            }
                            else
                            {
                                return new RestResponseModel<ExpenseCountsModel>(GARTEDORRestStatus.Error);
                            }
                        });

            if (policyResult.Outcome == OutcomeType.Successful)
            {
                return policyResult.Result;
            }

            return new RestResponseModel<ExpenseCountsModel>(IsForbidden(policyResult.FinalException) ? GARTEDORRestStatus.Forbidden : GARTEDORRestStatus.Error, policyResult.FinalException.Message);
        }

        public async Task<RestResponseModel<Object>> GetUserSettings(UserSettingsRequest userSettingsRequest)
        {
            return await GetUserSettings(userSettingsRequest, CancellationToken.None);
        }

        public async Task<RestResponseModel<Object>> GetUserSettings(UserSettingsRequest userSettingsRequest, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new RestResponseModel<Object>(GARTEDORRestStatus.Error, "Cancelled");
            }

            // Checks only IsConnected, not activation; Data carries the raw JSON string, which
            // Authenticate passes to UpdateWith.
            if (!IsConnected)
            {
                return new RestResponseModel<Object>(GARTEDORRestStatus.NoConnection);
            }

            App.Logger.Debug("RestClientService.GetUserSettings", ApiCallDebugMessage);

            // Encapsulate call in policy
            var policyResult =
                await
                    singleRetryAuthorisationEnsuringPolicy
                        .ExecuteAndCaptureAsync(async () =>
                        {
                            String result = await NeoExpenseApi.GetUserSettings(userSettingsRequest.UserId);

                            return new RestResponseModel<Object>() { Data = result, Status = GARTEDORRestStatus.Ok };
                        });

            if (policyResult.Outcome == OutcomeType.Successful)
            {
                return policyResult.Result;
            }

            return new RestResponseModel<Object>(IsForbidden(policyResult.FinalException) ? GARTEDORRestStatus.Forbidden : GARTEDORRestStatus.Error, policyResult.FinalException.Message);
        }

        public async Task<bool> UploadToken(NotificationTokenModel notificationToken)
        {
            // Builds the notifications client if needed, then posts the token until one attempt
            // succeeds or three have been made. For example, a failure followed by a success
            // returns true after two attempts, and three failures return false.
            SetupNotificationsAPI();

            // Retry Policy
            int counter = 0;
            bool isSuccess;

            do
            {
                HttpResponseMessage responseMessage =await NeoNotificationsApi?.UploadNotificationToken(notificationToken);
                isSuccess = IsUploadSuccess(responseMessage);
                counter++;
            } while (!isSuccess && counter < maxTokenUploadRetries);

            return isSuccess;
        }
        #endregion IRestClientService Implementation

        public void ResetService()
        {
            // Drops the Neo clients, clears the CSRF token and resets cookies, so the next
            // SetupSecondaryAPIs builds clients against the current Neo API URL and the next
            // GetValidCSRF re-authenticates. The base, ping and maintenance clients stay in place.
            RestClientProdService.NeoApi = null;
            RestClientProdService.NeoTraveleApi = null;
            RestClientProdService.NeoExpenseApi = null;
            RestClientProdService.NeoNotificationsApi = null;
            this.csrfToken = null;
            this.cookiesService?.Reset();
        }

    }
}
