/*
 * Drives a web view page that loads booking, trip, approval or expense pages from URLs built from
 * the user's settings, together with cookies generated for that URL. Loading starts from
 * OnAppearing or a restored connection and runs through ReconnectAndReload, PreSetupContent and
 * SetupContent into OnAuthenticationExpired. That last step renews the token when needed, then
 * sets TargetUri and CookieContainer for binding. OnNavigating, OnLoadCompleted and
 * OnNavigationFailed record how loading went, and the private isLoadCompleted flag they keep
 * decides whether a later appearance, resume or reconnection reloads. Link taps go either to a PDF
 * download or to a new pop-up page, and file picker results and upload aborts are relayed to
 * callbacks registered through GetMediaFile.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Models.Args;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class NeoWebViewModel : ViewModel
    {
        #region Properties

        private Uri targetUri;
        /// <summary>
        /// URL the web view binds to. The setter ignores an equal value, so OnAuthenticationExpired
        /// raises the change again itself after setting it.
        /// </summary>
        public Uri TargetUri
        {
            get
            {
                return targetUri;
            }
            set
            {
                if (targetUri == value) return;

                targetUri = value;

                OnPropertyChanged();
            }
        }

        private CookieContainer cookieContainer;
        /// <summary>
        /// Built by CookieService for the current TargetUri; Equals also covers a null old or new
        /// value.
        /// </summary>
        public CookieContainer CookieContainer
        {
            get
            {
                return cookieContainer;
            }
            set
            {
                if (Equals(cookieContainer, value)) return;

                cookieContainer = value;

                OnPropertyChanged();
            }
        }

        private ICookieStorageService cookieService;
        public ICookieStorageService CookieService
        {
            get
            {
                return cookieService;
            }
            set
            {
                if (Equals(cookieService, value)) return;

                cookieService = value;

                OnPropertyChanged();
            }
        }

        private bool shouldShowNoConnectionOverlay;
        /// <summary>
        /// Set while the device is offline and nothing has loaded yet; PreSetupContent clears it
        /// once the connection is back.
        /// </summary>
        public bool ShouldShowNoConnectionOverlay
        {
            get
            {
                return shouldShowNoConnectionOverlay;
            }
            set
            {
                if (shouldShowNoConnectionOverlay == value) return;

                shouldShowNoConnectionOverlay = value;

                OnPropertyChanged();
            }
        }

        private double progress;
        public double Progress
        {
            get
            {
                return progress;
            }
            set
            {
                if (progress == value) return;

                progress = value;

                OnPropertyChanged();
            }
        }

        private bool showProgress;
        public bool ShowProgress
        {
            get
            {
                return showProgress;
            }
            set
            {
                if (showProgress == value) return;

                showProgress = value;

                OnPropertyChanged();
            }
        }

        private bool isLoadingUrl;
        /// <summary>
        /// Re-entry guard for ReconnectAndReload, true only while that method runs.
        /// </summary>
        public bool IsLoadingURL
        {
            get
            {
                return isLoadingUrl;
            }
            set
            {
                if (isLoadingUrl == value) return;

                isLoadingUrl = value;

                OnPropertyChanged();
            }
        }

        private bool showNavigationBar;
        public bool ShowNavigationBar
        {
            get
            {
                return showNavigationBar;
            }
            set
            {
                if (showNavigationBar == value) return;

                showNavigationBar = value;

                OnPropertyChanged();
            }
        }

        private bool loadCompleted;
        /// <summary>
        /// True after OnLoadCompleted, false after Init and after a suspend that interrupted a busy
        /// load. While false, appearing, resuming or reconnecting reloads the page. The setter also
        /// notifies ShouldShowNoConnectionOverlay so its binding is read again.
        /// </summary>
        private bool isLoadCompleted
        {
            get
            {
                return loadCompleted;
            }
            set
            {
                if (this.loadCompleted == value) return;

                this.loadCompleted = value;

                OnPropertyChanged(nameof(ShouldShowNoConnectionOverlay));
                OnPropertyChanged(nameof(this.isLoadCompleted));
            }
        }

        #endregion

        #region Members
        /// <summary>
        /// While true, GetMediaFile ignores new requests; OnFileSelectCompleted and
        /// CleanUpAndUnlockPicker clear it.
        /// </summary>
        public bool IsPickingFile;
        public NeoWebType WebType;
        /// <summary>
        /// Picker request and callbacks stored by GetMediaFile and used by OnFileSelectCompleted
        /// and HandleUploadAbort.
        /// </summary>
        public string FileRequestConfig;
        public Action<NeoMediaFile> IsFinishedAction;
        public Action OnCancelledAction;
        public Action<string> OnErrorAction;
        public CancellationTokenSource UploadCancelationToken;
        /// <summary>
        /// Set by OnOpenURL and cleared again on failure; OnBackButtonPressed reads it to choose
        /// between leaving the page and reloading it.
        /// </summary>
        public bool IsUriOpened;

        private IMediaService mediaService;
        private ITripSyncService tripService;
        private IFileSystem fileSystem;
        private IPageLocator pageLocator;
        /// <summary>
        /// True between OnAppearing and OnDisappearing, so reconnect reloads happen only for a
        /// visible page.
        /// </summary>
        private bool hasAppeared;
        /// <summary>
        /// Guard so that only one token and cookie renewal runs at a time in
        /// OnAuthenticationExpired.
        /// </summary>
        private bool isRenewingCookies;
        #endregion

        #region Public Methods
        public NeoWebViewModel(IBrandingService brandingService,
                                INavigationService navigationService,
                                ISettingsService settingsService,
                                IRestClientService restClientService,
                                IDialogService dialogService,
                                IStatisticsService statisticsService,
                                ICookieStorageService cookieStorageService,
                                IMediaService mediaService,
                                ITripSyncService tripSyncService,
                                IFileSystem fileSystem,
                                IPageLocator pageLocator)
            : base(brandingService,
                   navigationService,
                   settingsService,
                   restClientService,
                   dialogService,
                   statisticsService)
        {
            CookieService = cookieStorageService;
            this.mediaService = mediaService;
            this.tripService = tripSyncService;
            this.fileSystem = fileSystem;
            this.pageLocator = pageLocator;

            // Connection changes on the shared client can trigger a reload through
            // OnClientPropertyChanged.
            Client.PropertyChanged += OnClientPropertyChanged;

            // If the app suspends mid-load, the load is marked unfinished so the resume handler
            // below sets the content up again.
            MessagingCenter.Subscribe<App>(this, "MSG_APP_SUSPENDING", (a) =>
            {
                if (!IsBusy) return;
                IsBusy = false;
                isLoadCompleted = false;
            });

            MessagingCenter.Subscribe<App>(this, "MSG_APP_RESUMING", (a) =>
            {
                if (!this.isLoadCompleted) SetupContent();
            });
        }

        /// <summary>
        /// Detaches the client handler and both message subscriptions made in the constructor.
        /// </summary>
        ~NeoWebViewModel()
        {
            Client.PropertyChanged -= OnClientPropertyChanged;
            MessagingCenter.Unsubscribe<App>(this, "MSG_APP_SUSPENDING");
            MessagingCenter.Unsubscribe<App>(this, "MSG_APP_RESUMING");
        }

        private void OnClientPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reloads only when the client has just come back online, the page is visible and its
            // content has not finished loading.
            if (e.PropertyName == "IsConnected"
                && Client.IsConnected
                && !this.isLoadCompleted
                && this.hasAppeared)
            {
                this.ReconnectAndReload();
            }
        }

        public override void Init(object args)
        {
            App.Logger.Debug($"{nameof(NeoWebViewModel)}.{nameof(Init)}");

            base.Init(args);

            // The base Init always runs; the page setup below needs a NeoWebViewModelArg, and any
            // other argument leaves it untouched.
            if (args == null) return;
            if (!(args is NeoWebViewModelArg)) return;

            var arg = args as NeoWebViewModelArg;

            #region Back Button

            // ShowModalBack chooses between popping a modal page and going back in the stack;
            // IsBusy is raised around either navigation.
            this.ShowBack = arg.ShowBack;
            // With ShowBack false, BackCommand is null, and OnForceBackToNative then does nothing.
            this.BackCommand = ShowBack ? ShowModalBack ? new Command(() => Device.BeginInvokeOnMainThread(async () =>
            {
                IsBusy = true;
                await Navigation.PopModalAsync(false);
                IsBusy = false;
            })) : new Command(() => Device.BeginInvokeOnMainThread(async () =>
            {
                IsBusy = true;
                await Navigation.GoBackAsync(false);
                IsBusy = false;
            })) : null;

            #endregion

            this.WebType = arg.NeoType;

            // Sets tab name and title per page type; other types, such as AutoExpense, keep the
            // values they had.
            switch (WebType)
            {
                case NeoWebType.Booking:
                    {
                        TabName = "SearchTab";
                        break;
                    }
                case NeoWebType.Supervisor:
                    {
                        ViewTitle = Resources.Resource.NeoWebView_ApprovalPage_ViewTitle;
                        TabName = "ApprovalTab";
                        break;
                    }
                case NeoWebType.MyTrips:
                    {
                        ShowNavigationBar = true;
                        ViewTitle = Resources.Resource.NeoWebView_MyTrips_ViewTitle;
                        TabName = "MyTripsTab";
                        break;
                    }
            }

            // TargetUri is usually still empty at this point, so cookies are generated here only
            // if it was set before Init; otherwise OnAuthenticationExpired builds them later.
            if (TargetUri != null)
            {
                CookieContainer = CookieService.GenerateCookieContainer(TargetUri);
                OnPropertyChanged(nameof(CookieContainer));
            }

            this.isLoadCompleted = false;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            this.hasAppeared = true;

            // Each appearance runs the reload path, which does nothing if the page has already
            // loaded and the expense view state is unchanged.
            ReconnectAndReload();
        }

        public virtual void ReconnectAndReload()
        {
            // The lock covers only the read of IsLoadingURL, so a call made while another is
            // running returns without doing anything.
            lock (syncLock)
            {
                if (IsLoadingURL) return;
            }

            try
            {
                IsLoadingURL = true;

                // The page is set up again when it never finished loading or when the app flags a
                // change in the expense web view state.
                var hasStateChanged = App.HasExpenseWebViewStateChanged;
                if (!this.isLoadCompleted || hasStateChanged)
                {
                    PreSetupContent();
                }
            }
            finally
            {
                // PreSetupContent only queues work, so both flags are cleared here before the
                // queued setup itself runs.
                IsLoadingURL = false;
                IsBusy = false;
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            this.hasAppeared = false;
        }

        public void PreSetupContent()
        {
            // Offline, only the overlay is shown; setup waits for a reconnect, which
            // OnClientPropertyChanged picks up.
            if (!Client.IsConnected)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ShouldShowNoConnectionOverlay = true;
                });
                return;
            }

            // The background task just posts to the main thread, where the overlay is hidden and
            // SetupContent starts.
            Task.Factory.StartNew(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ShouldShowNoConnectionOverlay = false;
                    SetupContent();
                });
            });
        }

        public virtual void SetupContent()
        {
            // No loading while the app is suspended or not activated; both return before any busy
            // state is set.
            if (App.IsSuspended) return;
            if (Settings.ActivationState == ActivationState.NotActivated) return;

            // Every load, not only expired sessions, goes through the renewal path, because it is
            // where TargetUri is built.
            OnAuthenticationExpired();
        }

        private Uri GetUri()
        {
            switch (WebType)
            {
                case NeoWebType.Booking:
                    {
                        return new Uri($"{Settings.User.NeoUrl}?isRunningFromMobileApplication=true".GetUrlWithoutOldNavbar());
                    }
                case NeoWebType.MyTrips:
                    {
                        // Adds the user id, the two-letter culture code (for example "en") and the
                        // selected trip id; if there is no trip service or no selected trip, the
                        // id segment is left empty.
                        return new Uri(
                            $"{Settings.User.NeoApiUrl}/?current_traveler_id={Settings.User.Id}&culture={System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName}&hideSavedTripHeader=true#tripview/{tripService?.SelectedUserTrip?.Id}/Travelers?mode=completion&syncPnr=true&isRunningFromMobileApplication=true".GetUrlWithoutOldNavbar());
                    }
                case NeoWebType.AutoExpense:
                    {
                        return new Uri($"{Settings.User.NeoExpenseUrl}#autoexpense?culture={System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName}&isRunningFromMobileApplication=true".GetUrlWithoutOldNavbar());
                    }
                default:
                    {
                        // Supervisor and any other type keep the URL already held in TargetUri.
                        return TargetUri;
                    }
            }
        }
        #endregion

        #region Event Methods
        public virtual void OnNavigating(NavigationArgs args)
        {
            var urlToLog = args?.Uri;
            App.Logger.Debug($"{nameof(NeoWebViewModel)}.{nameof(OnNavigating)}", $"{urlToLog}");

            // Offline navigations are only logged; OnNavigationFailed handles the no-connection
            // case.
            if (!Client.IsConnected) return;

            var url = args.Uri.AbsoluteUri;
            // Only a navigation to the current TargetUri is checked; links and redirects to other
            // URLs pass through unchanged.
            if (url != TargetUri?.AbsoluteUri) return;

            IsBusy = true;

            if (url.Contains("login") || url.Contains("logon"))
            {
                args.Cancel = true;

                Task.Factory.StartNew(() =>
                                        {
                                            OnAuthenticationExpired();
                                        });
            }
        }

        public void OnLoadCompleted()
        {
            App.Logger.Debug($"{nameof(NeoWebViewModel)}.{nameof(OnLoadCompleted)}", $"{TargetUri}");

            IsBusy = false;
            // Once set, appearing again or reconnecting no longer reloads the page.
            this.isLoadCompleted = true;
        }

        public void OnNavigationFailed()
        {
            App.Logger.Debug($"{nameof(NeoWebViewModel)}.{nameof(OnNavigationFailed)}", $"{TargetUri}");

            IsBusy = false;

            // The offline overlay is shown only if nothing has loaded yet; a failure after a page
            // has loaded, or while online, shows a server error alert instead.
            if (!this.isLoadCompleted && !Client.IsConnected)
            {
                ShouldShowNoConnectionOverlay = true;
                return;
            }

            Dialogs.Alert(Resources.Resource.Message_ServerError);
        }

        public void OnForceBackToNative()
        {
            BackCommand?.Execute(null);
        }

        public virtual void OnAuthenticationExpired()
        {
            var urlToLog = TargetUri;
            App.Logger.Debug($"{nameof(NeoWebViewModel)}.{nameof(OnAuthenticationExpired)}", $"{urlToLog}");

            if (this.isRenewingCookies)
                return;

            this.isRenewingCookies = true;

            IsBusy = true;

            // StartNew with an async lambda returns a Task<Task> that nothing awaits, so an
            // exception is logged here, and isRenewingCookies is cleared on every path so later
            // renewals still run.
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    // Authentication runs only for an invalid token, and the check is repeated
                    // afterwards, so a failed authentication leaves TargetUri and the cookies
                    // unchanged.
                    if (Client.IsTokenInvalid)
                    {
                        await Client.Authenticate();
                    }

                    if (!Client.IsTokenInvalid)
                    {
                        TargetUri = this.GetUri();
                        CookieContainer = CookieService.GenerateCookieContainer(TargetUri);
                        // Raised explicitly because the setters skip equal values; this way
                        // bindings are notified even when the renewed URL and cookies match the
                        // old ones.
                        OnPropertyChanged(nameof(CookieContainer));
                        OnPropertyChanged(nameof(TargetUri));
                    }
                }
                catch (Exception ex)
                {
                    App.LogNativeError($"{nameof(NeoWebViewModel)}.{nameof(OnAuthenticationExpired)}", ex);
                    IsBusy = false;
                }
                finally
                {
                    this.isRenewingCookies = false;
                }
            });
        }

        #endregion

        #region Action
        public bool OnOpenURL(string url)
        {
            try
            {
                // Marks a link as opened before it is handled; an exception resets the flag.
                IsUriOpened = true;

                // Text that is not an absolute URI is ignored, and the method still returns true.
                if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
                {
                    if (url.ToLower().Contains(".pdf"))
                    {
                        IsBusy = true;
                        Task.Factory.StartNew(async () =>
                        {
                            try
                            {
                                var response = await Client.DownloadFile(new Uri(url));

                                if (response.Status == GARTEDORRestStatus.Ok)
                                {
                                    var fileSytem = App.Container.Resolve<IFileSystem>();

                                    if (fileSytem != null)
                                    {
                                        // The downloaded bytes are written to a file named
                                        // temp.pdf, and that file is shown on the main thread.
                                        var file = await fileSytem.WriteAllBytes("temp.pdf", response.Data);

                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await fileSytem.ViewFile(file);
                                        });
                                    }
                                }
                            }
                            finally
                            {
                                // Cleared even when the download or the write fails.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    IsBusy = false;
                                });
                            }
                        });
                        // False is returned for a PDF and true for every other path, exceptions
                        // included.
                        return false;
                    }
                    else
                    {
                        // Any other absolute link opens in a new OpenUrlWebViewModel that shares
                        // this model's services; the navigation call is not awaited.
                        var popUpVm = new OpenUrlWebViewModel(Branding, Navigation, Settings, Client, Dialogs, Stats, CookieService, mediaService, tripService, fileSystem, pageLocator)
                        {
                            TargetUri = uri
                        };
                        Navigation.NavigateAsync(popUpVm);
                    }
                }
            }
            catch (Exception ex)
            {
                App.LogNativeError($"{nameof(NeoWebViewModel)}.{nameof(OnOpenURL)}({url})", ex);
                IsUriOpened = false;
            }

            return true;
        }

        public virtual void GetMediaFile(string config, Action<NeoMediaFile> isFinishedAction, Action onCancelledAction, Action<string> onErrorAction, CancellationTokenSource tokenSource)
        {
            // Only the request data and callbacks are stored here, for OnFileSelectCompleted and
            // HandleUploadAbort to use later.
            if (IsPickingFile) return;

            FileRequestConfig = config;
            UploadCancelationToken = tokenSource;
            IsFinishedAction = isFinishedAction;
            OnCancelledAction = onCancelledAction;
            OnErrorAction = onErrorAction;
        }
        #endregion

        #region Hardware Evennt
        public override bool OnBackButtonPressed(Action callback)
        {
            // When idle and no link is open, the page returns to the navigation root; otherwise
            // the open-link flag is cleared and the content is set up again. Both paths return
            // true.
            if (!IsBusy && !IsUriOpened)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopToRootAsync();
                });
            }
            else
            {

                IsUriOpened = false;
                SetupContent();
            }

            return true;
        }
        #endregion

        #region Mobile Interface Methods

        public void OnFileSelectCompleted(NeoMediaFile file)
        {
            App.Logger.Debug($"{nameof(NeoWebViewModel)}.{nameof(OnFileSelectCompleted)}", $"{file}");

            // A null file or empty data counts as a cancel: the picker is unlocked and the page
            // told through OnCancelledAction.
            if (file == null || file.Data == null)
            {
                IsPickingFile = false;
                OnCancelledAction?.Invoke();
                return;
            }

            try
            {
                // Returning here still runs the finally block, so the picker is unlocked even when
                // no callback is registered.
                if (IsFinishedAction == null) return;
                IsBusy = true;

                // Type is checked before size, so an unsupported file gets only the type alert;
                // either failure then calls OnCancelledAction instead of IsFinishedAction.
                if (!file.IsSupported)
                {
                    this.Dialogs.Alert(Resources.Resource.MediaFile_FileType_Error_Message);
                    OnCancelledAction?.Invoke();
                    return;
                }

                if (!file.CanUpload)
                {
                    this.Dialogs.Alert(Resources.Resource.MediaFile_MaxSize_Error_Message);
                    OnCancelledAction?.Invoke();
                    return;
                }

                IsFinishedAction(file);
            }
            finally
            {
                // Runs on every path after the null check, clearing IsPickingFile and IsBusy.
                CleanUpAndUnlockPicker();
            }
        }

        public void CleanUpAndUnlockPicker()
        {
            IsPickingFile = false;
            // Collects only generation 0, right after a picked file's bytes have been handed on.
            GC.Collect(0);
            IsBusy = false;
        }

        public void HandleUploadAbort()
        {
            // Cancels the token stored by GetMediaFile; before any request it is null and nothing
            // happens.
            UploadCancelationToken?.Cancel();
        }
        #endregion
    }
}
