/*
 * Answers every REST client call locally instead of over the network, so the app can run on canned
 * data. Each call either deserializes a JSON resource embedded in the assembly that holds App, or
 * returns a fixed or empty result, usually after a one-second simulated delay. Most calls first
 * check IsConnected, which follows Xamarin.Essentials connectivity events, and return NoConnection
 * when the device is offline. Authenticate writes the embedded sign-in user into the settings
 * service, then stores the initialization info and clears needsReAuth. Start and a regained
 * connection trigger Authenticate only while needsReAuth is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Models.Requests;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Services
{
  /// <summary>
  /// Marks the class for the Xamarin linker to keep, because it is only reached through the
  /// container and reflection, not by direct references.
  /// </summary>
  [Xamarin.Forms.Internals.Preserve]
  public class RestClientDemoService : IRestClientDemoService, INotifyPropertyChanged
  {
    #region Fields

    /// <summary>
    /// These three services are resolved from App.Container in the constructor, so the container
    /// must be built before this class is created.
    /// </summary>
    private ISettingsService settingsService;
    private ICookieStorageService cookiesService;
    private IStatisticsService statsService;

    /// <summary>
    /// While true, Start and a switch back to online both run Authenticate; Authenticate clears it
    /// once it has loaded the user and initialization data.
    /// </summary>
    private bool needsReAuth = false;

    /// <summary>
    /// Holds the Data from the InitializeCSRF call made during the most recent Authenticate.
    /// </summary>
    private InitializationInfoModel csrfToken;

    /// <summary>
    /// The assembly that holds App; every embedded JSON file named in DemoConstants is read from
    /// its manifest resources.
    /// </summary>
    private Assembly assembly;

    #endregion

    #region Observable Properties

    private bool isConnected;

    private bool isAuthenticating;

    private RestClientServiceTypes currentClientServiceType;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Most request methods read this field as their offline gate, so it decides whether they
    /// return NoConnection.
    /// </summary>
    public bool IsConnected
    {
      get
      {
        return this.isConnected;
      }

      set
      {
        // Raises PropertyChanged only on a real change, so repeated connectivity events carrying
        // the same state do not notify bindings again.
        if (this.isConnected == value)
          return;

        this.isConnected = value;
        this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsConnected)));
      }
    }

    public bool IsAuthenticating
    {
      get
      {
        return this.isAuthenticating;
      }

      set
      {
        if (this.isAuthenticating == value)
          return;

        this.isAuthenticating = value;
        this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsAuthenticating)));
      }
    }

    /// <summary>
    /// Always reports false, because this class keeps no token expiry state.
    /// </summary>
    public bool IsTokenInvalid
    {
      get
      {
        return false;
      }
    }

    public RestClientServiceTypes CurrentClientServiceType
    {
      get
      {
        return this.currentClientServiceType;
      }

      set
      {
        if (this.currentClientServiceType == value)
          return;

        this.currentClientServiceType = value;
        this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentClientServiceType)));
      }
    }

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
      // The null-conditional call lets a change with no subscribers pass without error.
      this.PropertyChanged?.Invoke(this, eventArgs);
    }

    #endregion

    #region Constructor

    object _syncRoot = new object();

    /// <summary>
    /// Initializes a new instance of the <see cref="T:RestClientDemoService"/> class.
    /// </summary>
    public RestClientDemoService()
    {
      this.needsReAuth = false;
      // Resolves the resource assembly once, so every later read uses the same source.
      this.assembly = typeof(App).GetTypeInfo().Assembly;

      // The handler ignores the event arguments and re-reads Connectivity.NetworkAccess, so a
      // change counts as online only when the new state is full Internet access.
      Connectivity.ConnectivityChanged += (sender, args) =>
      {
        this.OnNetworkStatusChanged(sender, this.HasInternetConnection());
      };
      // Sets the first value before any connectivity event can arrive, so calls made right after
      // construction already see the current state.
      this.IsConnected = this.HasInternetConnection();

      this.cookiesService = App.Container.Resolve<ICookieStorageService>();
      this.settingsService = App.Container.Resolve<ISettingsService>();
      this.statsService = App.Container.Resolve<IStatisticsService>();

      // IsAuthenticating is only reset here; no call in this class sets it to true.
      this.IsAuthenticating = false;
    }

    #endregion

    #region Helpers

    bool HasInternetConnection()
    {
      // Only NetworkAccess.Internet counts as connected. ConstrainedInternet, Local and None all
      // make IsConnected false.
      return Connectivity.NetworkAccess == NetworkAccess.Internet;
    }

    /// <summary>
    /// The default delay is one second; DownloadFile and GetSupervisorItemsCount pass 2.
    /// </summary>
    async Task SimulateNetworkResponse(int seconds = 1)
    {
      await Task.Delay(TimeSpan.FromSeconds(seconds));
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// Declared async void because it is driven from the event lambda, so nothing awaits the
    /// re-authentication it starts.
    /// </summary>
    async void OnNetworkStatusChanged(object sender, bool isConnected)
    {
      // The state is stored before re-authenticating, so bindings see the device as online while
      // Authenticate runs.
      this.IsConnected = isConnected;
      if (isConnected && this.needsReAuth)
      {
        await this.Authenticate();
      }
    }

    #endregion

    #region IRestClientService

    public void Start()
    {
      // Start returns at once; the Authenticate call runs on the thread pool and is not awaited.
      if (this.needsReAuth)
      {
        Task.Factory.StartNew(async () => await this.Authenticate());
      }
    }

    /// <summary>
    /// Ping the service backend to check available connection.
    /// </summary>
    public async Task<bool> Ping()
    {
      return await Ping(CancellationToken.None);
    }

    /// <summary>
    /// Ping the service backend to check available connection.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token</param>
    public async Task<bool> Ping(System.Threading.CancellationToken cancellationToken)
    {

      // Reads the live network state rather than IsConnected, and completes synchronously because
      // nothing is awaited. It returns false when the token is already cancelled.
      return !cancellationToken.IsCancellationRequested && this.HasInternetConnection();
    }

    public async Task<RestResponseModel<TokenModel>> TokenAccessActivation(ActivationModel activationModel)
    {
      return await TokenAccessActivation(activationModel, CancellationToken.None);
    }

    /// <summary>
    /// The activation model, the cancellation token and the connectivity state are all ignored;
    /// every call returns the same embedded token after one second.
    /// </summary>
    public async Task<RestResponseModel<TokenModel>> TokenAccessActivation(ActivationModel activationModel, System.Threading.CancellationToken cancellationToken)
    {
      await SimulateNetworkResponse();

      using StreamReader sr = new StreamReader(assembly.GetManifestResourceStream(DemoConstants.TokenAccessActivationJsonFile));

      var responseData = JsonConvert.DeserializeObject<TokenModel>(sr.ReadToEnd());

      return new RestResponseModel<TokenModel>(responseData);
    }

    /// <summary>
    /// Authenticate using the credentials available in the settings service.
    /// </summary>
    public async Task<RestResponseModel<bool>> Authenticate()
    {
      return await Authenticate(CancellationToken.None);
    }

    /// <summary>
    /// Authenticate using the credentials available in the settings service.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token</param>
    public async Task<RestResponseModel<bool>> Authenticate(System.Threading.CancellationToken cancellationToken)
    {
      // The sign-in file is read with no simulated delay; the only wait comes from InitializeCSRF,
      // about one second in total.
      using (StreamReader sr = new StreamReader(assembly.GetManifestResourceStream(DemoConstants.SignInJsonFile)))
      {
        var str = sr.ReadToEnd();

        var user = new RestResponseModel<UserSettingsModel>(JsonConvert.DeserializeObject<UserSettingsModel>(str)).Data;

        // UserSettings is written before the initialization info is fetched, so the user is
        // already replaced even if the later step throws.
        this.settingsService.UserSettings = user;
      }

      // The token is passed on, but InitializeCSRF does not check it, so cancelling does not stop
      // authentication.
      var tokenResponse = await this.InitializeCSRF(cancellationToken);

      this.csrfToken = tokenResponse.Data;

      this.needsReAuth = false;

      // The result is true on every path that returns, whatever the embedded files contain.
      return new RestResponseModel<bool>(true);
    }

    async Task<RestResponseModel<UserSettingsModel>> SignIn(TokenModel tokenModel)
    {
      return await SignIn(tokenModel, CancellationToken.None);
    }

    /// <summary>
    /// Reads the same sign-in resource as Authenticate but only returns it, leaving the settings
    /// service unchanged.
    /// </summary>
    async Task<RestResponseModel<UserSettingsModel>> SignIn(TokenModel tokenModel, System.Threading.CancellationToken cancellationToken)
    {
      await SimulateNetworkResponse();

      using StreamReader sr = new StreamReader(assembly.GetManifestResourceStream(DemoConstants.SignInJsonFile));

      var responseData = JsonConvert.DeserializeObject<UserSettingsModel>(sr.ReadToEnd());

      return new RestResponseModel<UserSettingsModel>(responseData);
    }

    public async Task<RestResponseModel<InitializationInfoModel>> InitializeCSRF()
    {
      return await InitializeCSRF(CancellationToken.None);
    }

    /// <summary>
    /// Neither the cancellation token nor the connectivity state is checked, so this succeeds
    /// offline.
    /// </summary>
    public async Task<RestResponseModel<InitializationInfoModel>> InitializeCSRF(System.Threading.CancellationToken cancellationToken)
    {
      await SimulateNetworkResponse();

      using StreamReader sr = new StreamReader(assembly.GetManifestResourceStream(DemoConstants.InitializationInfoJsonFile));

      var responseData = JsonConvert.DeserializeObject<InitializationInfoModel>(sr.ReadToEnd());

      return new RestResponseModel<InitializationInfoModel>(responseData);
    }

    public async Task<RestResponseModel<UICustomizationSettingsModel>> GetUICustomizationSettings()
    {
      return await GetUICustomizationSettings(CancellationToken.None);
    }

    /// <summary>
    /// Gets the customizedUI file to use (if any).
    /// </summary>
    /// <param name="cancellationToken">Cancellation token</param>
    public async Task<RestResponseModel<UICustomizationSettingsModel>> GetUICustomizationSettings(System.Threading.CancellationToken cancellationToken)
    {
      // Cancellation is checked before connectivity, so a cancelled call made while offline
      // returns Error with the message "Cancelled", not NoConnection.
      if (cancellationToken.IsCancellationRequested)
      {
        return new RestResponseModel<UICustomizationSettingsModel>(GARTEDORRestStatus.Error, "Cancelled");
      }
      if (!this.IsConnected)
      {
        return new RestResponseModel<UICustomizationSettingsModel>(GARTEDORRestStatus.NoConnection);
      }

      await SimulateNetworkResponse();

      // The response is built with the parameterless constructor, so the caller receives no
      // customization data.
      return new RestResponseModel<UICustomizationSettingsModel>();
    }

    /// <summary>
    /// Gets the calendar slice checksums.
    /// </summary>
    /// <returns>The calendar slice checksums.</returns>
    /// <param name="slices">Slice(s) to retrieve separated by comma.</param>
    public async Task<RestResponseModel<IList<CalendarSliceModel>>> GetCalendarSliceChecksums(string slices)
    {
      return await GetCalendarSliceChecksums(slices, CancellationToken.None);
    }

    /// <summary>
    /// Gets the calendar slice checksums.
    /// </summary>
    /// <returns>The calendar slice checksums.</returns>
    /// <param name="slices">Slice(s) to retrieve separated by comma.</param>
    /// <param name="cancellationToken">Cancellation token</param>
    public async Task<RestResponseModel<IList<CalendarSliceModel>>> GetCalendarSliceChecksums(string slices, System.Threading.CancellationToken cancellationToken)
    {
      // Checks cancellation, then connectivity, as the other send and get calls here do.
      if (cancellationToken.IsCancellationRequested)
      {
        return new RestResponseModel<IList<CalendarSliceModel>>(GARTEDORRestStatus.Error, "Cancelled");
      }
      if (!this.IsConnected)
      {
        return new RestResponseModel<IList<CalendarSliceModel>>(GARTEDORRestStatus.NoConnection);
      }

      await SimulateNetworkResponse();

      // The slices argument is ignored; the response is built with no checksum list.
      return new RestResponseModel<IList<CalendarSliceModel>>();
    }

    public async Task<RestResponseModel<bool>> SendCalendarSlice(CalendarSliceModel slice)
    {
      return await SendCalendarSlice(slice, CancellationToken.None);
    }

    /// <summary>
    /// Send Calendar Slice to server to be updated. we only save certain fields not all fields (1 means will be updated)
    /// </summary>    
    /// <param name="slice">Source slice.</param>
    /// <param name="cancellationToken">Cancellation token</param>
    public async Task<RestResponseModel<bool>> SendCalendarSlice(CalendarSliceModel slice, System.Threading.CancellationToken cancellationToken)
    {
      // The slice is not read; the result only depends on cancellation and connectivity.
      if (cancellationToken.IsCancellationRequested)
      {
        return new RestResponseModel<bool>(GARTEDORRestStatus.Error, "Cancelled");
      }
      if (!this.IsConnected)
      {
        return new RestResponseModel<bool>(GARTEDORRestStatus.NoConnection);
      }

      await SimulateNetworkResponse();

      return new RestResponseModel<bool>(true);
    }

    /// <summary>
    /// Send the error metric.
    /// </summary>
    /// <param name="errorMetric">Error metric</param>
    public async Task<RestResponseModel<bool>> SendErrorMetric(ErrorMetricModel errorMetric)
    {
      return await SendErrorMetric(errorMetric, CancellationToken.None);
    }

    /// <summary>
    /// Send the error metric.
    /// </summary>
    /// <param name="errorMetric">Error metric</param>
    /// <param name="cancellationToken">Cancellation token</param>
    public async Task<RestResponseModel<bool>> SendErrorMetric(ErrorMetricModel errorMetric, System.Threading.CancellationToken cancellationToken)
    {
      // Same gating as SendCalendarSlice: a cancelled token gives Error, an offline device gives
      // NoConnection, otherwise true after one second.
      if (cancellationToken.IsCancellationRequested)
      {
        return new RestResponseModel<bool>(GARTEDORRestStatus.Error, "Cancelled");
      }
      if (!this.IsConnected)
      {
        return new RestResponseModel<bool>(GARTEDORRestStatus.NoConnection);
      }

      await SimulateNetworkResponse();

      return new RestResponseModel<bool>(true);
    }

    /// <summary>
    /// Send a statistic metric model to server. 
    /// </summary>
    /// <param name="statisticMetric">Statistic metric.</param>
    public async Task<RestResponseModel<bool>> SendStatisticMetric(StatisticMetricModel statisticMetric)
    {
      return await SendStatisticMetric(statisticMetric, CancellationToken.None);
    }

    /// <summary>
    /// Send a statistic metric model to server. 
    /// </summary>
    /// <param name="statisticMetric">Statistic metric.</param>
    /// <param name="cancellationToken">Cancellation token</param>
    public async Task<RestResponseModel<bool>> SendStatisticMetric(StatisticMetricModel statisticMetric, System.Threading.CancellationToken cancellationToken)
    {
      // The statistic is dropped; a successful result only means the token was not cancelled and
      // the device was online.
      if (cancellationToken.IsCancellationRequested)
      {
        return new RestResponseModel<bool>(GARTEDORRestStatus.Error, "Cancelled");
      }
      if (!this.IsConnected)
      {
        return new RestResponseModel<bool>(GARTEDORRestStatus.NoConnection);
      }

      await SimulateNetworkResponse();

      return new RestResponseModel<bool>(true);
    }

    /// <summary>
    /// There is no connectivity or cancellation check; the URI is ignored and the result is built
    /// with no bytes after two seconds.
    /// </summary>
    public async Task<RestResponseModel<byte[]>> DownloadFile(Uri fileUri)
    {
      await SimulateNetworkResponse(2);

      return new RestResponseModel<byte[]>();
    }

    public async Task<RestResponseModel<int>> GetSupervisorItemsCount()
    {
      await SimulateNetworkResponse(2);

      // Always reports five items after a two-second delay, online or not.
      return new RestResponseModel<int>(5);
    }

    /// <summary>
    ///    Get the  IDS or polylines for a trip with RouteId tiepoints.
    /// </summary>
    public async Task<RestResponseModel<List<TripModel>>> GetTrips(TripRequest tripRequest)
    {
      // Only the connectivity gate applies, because this method takes no cancellation token.
      if (!this.IsConnected)
      {
        return new RestResponseModel<List<TripModel>>(GARTEDORRestStatus.NoConnection);
      }

      // Trips are served only after activation has completed; otherwise the result is Error with
      // no message and no delay.
      if (this.settingsService.ActivationState == ActivationState.Completed)
      {
        await SimulateNetworkResponse();

        using StreamReader sr = new StreamReader(assembly.GetManifestResourceStream(DemoConstants.TripsFile));

        var responseData = JsonConvert.DeserializeObject<List<TripModel>>(sr.ReadToEnd());

        // The demo trips are dated as if today were 2000-01-01, and are moved to the real today.
        var shift = DateTime.Today - new DateTime(2000, 1, 1);
        // The shift is measured from local midnight today, so each trip keeps its time of day. For
        // example, a trip three days after the base date ends up three days after today, and its
        // length does not change.
        responseData.ForEach(trip => { trip.StartDate += shift; trip.EndDate += shift; });

        return new RestResponseModel<List<TripModel>>(responseData);
      }
      else
      {
        return new RestResponseModel<List<TripModel>>(GARTEDORRestStatus.Error);

      }
    }

    public async Task<RestResponseModel<object>> GetUserSettings(UserSettingsRequest userSettingsRequest)
    {
      return await GetUserSettings(userSettingsRequest, CancellationToken.None);
    }

    public async Task<RestResponseModel<object>> GetUserSettings(UserSettingsRequest userSettingsRequest, System.Threading.CancellationToken cancellationToken)
    {
      // Unlike most calls here, there is no connectivity check, so settings load while offline
      // too.
      if (cancellationToken.IsCancellationRequested)
      {
        return new RestResponseModel<object>(GARTEDORRestStatus.Error, "Cancelled");
      }

      await SimulateNetworkResponse();

      using StreamReader sr = new StreamReader(assembly.GetManifestResourceStream(DemoConstants.UserSettingsFile));

      // Deserializing to object makes Newtonsoft return a JObject or JArray, so callers must read
      // the result as a JSON token tree.
      var responseData = JsonConvert.DeserializeObject<object>(sr.ReadToEnd());

      return new RestResponseModel<object>(responseData);
    }

    public async Task<RestResponseModel<SupervisorCountsModel>> GetSupervisorCounts()
    {
      return await GetSupervisorCounts(CancellationToken.None);
    }

    public async Task<RestResponseModel<SupervisorCountsModel>> GetSupervisorCounts(System.Threading.CancellationToken cancellationToken)
    {
      // No cancellation or connectivity check; the response is built with no counts after one
      // second.
      await SimulateNetworkResponse();

      return new RestResponseModel<SupervisorCountsModel>();
    }

    public async Task<RestResponseModel<ExpenseCountsModel>> GetExpenseCounts()
    {
      return await GetExpenseCounts(CancellationToken.None);
    }

    public async Task<RestResponseModel<ExpenseCountsModel>> GetExpenseCounts(System.Threading.CancellationToken cancellationToken)
    {
      // Behaves like GetSupervisorCounts: one-second delay, no checks, a response built with no
      // data.
      await SimulateNetworkResponse();

      return new RestResponseModel<ExpenseCountsModel>();
    }

    /// <summary>
    /// The demo back end keeps no push tokens; the upload succeeds whenever the device is online.
    /// </summary>
    public Task<bool> UploadToken(NotificationTokenModel notificationTokenModel)
    {
      // The token is not stored; the result only reflects connectivity.
      return this.SimulateAcceptedRequest();
    }

    /// <summary>
    /// The demo back end schedules no maintenance, so the check succeeds with no notice to show.
    /// </summary>
    public Task<bool> CheckPlannedMaintenanceAsync()
    {
      // True means the device was online, not that any maintenance was found.
      return this.SimulateAcceptedRequest();
    }

    public Task<bool> HideScheduledMaintenancePopup(BackOfficeNotification backOfficeNotification)
    {
      // The notification argument is ignored; the outcome depends only on connectivity.
      return this.SimulateAcceptedRequest();
    }

    async Task<bool> SimulateAcceptedRequest()
    {
      // Returns false at once when offline, with no delay; otherwise it waits one second and
      // returns true.
      if (!this.IsConnected)
      {
        return false;
      }

      await SimulateNetworkResponse();

      return true;
    }

    public void ResetService()
    {
    }

    #endregion
  }
}
