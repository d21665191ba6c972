/*
 * Runs an embedded web view for the expense portal and keeps its sign-in alive. The constructor
 * builds five entry addresses from the user's expense URL and the current culture. GetUri picks
 * one from App.ExpenseWebViewState, and after each load the state goes back to Default. File
 * requests from the page go to camera capture, gallery or PDF pickers, with IsPickingFile keeping
 * one pick at a time, and end in OnFileSelectCompleted or OnCancelledAction. A navigation to a
 * sign-in address starts renewal on a background task, which rebuilds the target address and
 * cookies; OnNavigating and OnAuthenticationExpired share isRenewingCookies and DidNavigate.
 */
using System;
using System.Threading.Tasks;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class ExpenseNeoWebViewModel : NeoWebViewModel
    {
        /// <summary>
        /// Re-entry guard for OnAuthenticationExpired: set when renewal starts and cleared in its
        /// finally block, so a second expiry signal during renewal is ignored.
        /// </summary>
        bool isRenewingCookies = false;
        /// <summary>
        /// Set by OnNavigating for every navigation and cleared when renewal starts; on iOS the
        /// retry loop reads it to learn that the web view acted on a regenerated request.
        /// </summary>
        bool DidNavigate = false;

        /// <summary>
        /// Backing fields for the five entry addresses, each built once in the constructor and
        /// chosen between by GetUri.
        /// </summary>
        Uri m_DefaultExpenseUri;
        Uri m_CreateSimpleLineUri;
        Uri m_CreateOCRLineUri;
        Uri m_CreateReportUri;
        Uri m_OpenExpenseBoxTabUri;

        /// <summary>
        /// Each setter raises a change notification only when the new Uri differs from the stored
        /// one.
        /// </summary>
        Uri DefaultExpenseUri
        {
            get => m_DefaultExpenseUri;
            set
            {
                if (m_DefaultExpenseUri == value) return;
                m_DefaultExpenseUri = value;
                OnPropertyChanged(nameof(DefaultExpenseUri));
            }
        }
        Uri CreateSimpleLineUri
        {
            get => m_CreateSimpleLineUri;
            set
            {
                if (m_CreateSimpleLineUri == value) return;
                m_CreateSimpleLineUri = value;
                OnPropertyChanged(nameof(CreateSimpleLineUri));
            }
        }
        Uri CreateOCRLineUri
        {
            get => m_CreateOCRLineUri;
            set
            {
                if (m_CreateOCRLineUri == value) return;
                m_CreateOCRLineUri = value;
                OnPropertyChanged(nameof(CreateOCRLineUri));
            }
        }
        Uri CreateReportUri
        {
            get => m_CreateReportUri;
            set
            {
                if (m_CreateReportUri == value) return;
                m_CreateReportUri = value;
                OnPropertyChanged(nameof(CreateReportUri));
            }
        }
        Uri OpenExpenseBoxTabUri
        {
            get => m_OpenExpenseBoxTabUri;
            set
            {
                if (m_OpenExpenseBoxTabUri == value) return;
                m_OpenExpenseBoxTabUri = value;
                OnPropertyChanged(nameof(OpenExpenseBoxTabUri));
            }
        }


        readonly IMediaService mediaService;
        readonly IFileSystem fileSystem;

        /// <summary>
        /// Built in the constructor and invoked by GetMediaFile; because they are async lambdas
        /// stored as Action, Invoke returns at their first await and GetMediaFile does not wait for
        /// the picker to finish.
        /// </summary>
        readonly Action takePhotoAction;
        readonly Action pickPhotoAction;
        readonly Action pickPDFAction;

        public ExpenseNeoWebViewModel(IBrandingService brandingService,
                           INavigationService navigationService,
                           ISettingsService settingsService,
                           IRestClientService restClientService,
                           IDialogService dialogService,
                           IStatisticsService statisticsService,
                           ICookieStorageService cookieStorageService,
                           IMediaService mediaService,
                           ITripSyncService tripSyncService,
                           IFileSystem fileSystem,
                           IPageLocator pageLocator) : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService, cookieStorageService, mediaService, tripSyncService, fileSystem, pageLocator)
        {

            this.mediaService = mediaService;
            this.fileSystem = fileSystem;

            TabName = "MyExpensesTab";
            // Culture is the two-letter code of the device culture, so a French device yields
            // "...#/claims?culture=fr&isRunningFromMobileApplication=true" before
            // GetUrlWithoutOldNavbar is applied.
            DefaultExpenseUri = new Uri("" + (Settings.User.NeoExpenseUrl + "#/claims?culture=" + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName + "&isRunningFromMobileApplication=true").GetUrlWithoutOldNavbar());

            // The OCR and simple-line addresses differ only in the startWorkflow value; the report
            // address adds createNewReport=true to the claims route.
            CreateOCRLineUri = new Uri(("" + Settings?.User?.NeoExpenseUrl + "#/expenseboxes?startWorkflow=ocrInboxLineCreation&culture=" + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName + "&isRunningFromMobileApplication=true").GetUrlWithoutOldNavbar());
            CreateSimpleLineUri = new Uri(("" + Settings?.User?.NeoExpenseUrl + "#/expenseboxes?startWorkflow=inboxLineCreation&culture=" + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName + "&isRunningFromMobileApplication=true").GetUrlWithoutOldNavbar());
            CreateReportUri = new Uri(("" + Settings?.User?.NeoExpenseUrl + "#/claims?createNewReport=true&culture=" + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName + "&isRunningFromMobileApplication=true").GetUrlWithoutOldNavbar());
            OpenExpenseBoxTabUri = new Uri(("" + Settings?.User?.NeoExpenseUrl + "#/expenseboxes?culture=" + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName + "&isRunningFromMobileApplication=true").GetUrlWithoutOldNavbar());

            // Capture path: no camera gives an alert and a cancel, and a denied permission gives a
            // cancel.
            takePhotoAction = async () =>
            {
                if (mediaService.CanTakePhoto)
                {
                    var hasPermission = await mediaService.HasCameraPermission(true);
                    if (!hasPermission)
                    {
                        this.OnCancelledAction?.Invoke();
                        return;
                    }
                    // When a pick is already running, this returns without capturing and without
                    // calling the cancel callback.
                    if (!IsPickingFile)
                    {
                        IsPickingFile = true;
                        await TakePhoto();
                    }

                    return;
                }
                Dialogs.Alert(GARTEDOR.Mobile.Resources.Resource.Alert_Camera_Not_Supported);
                this.OnCancelledAction?.Invoke();

            };
            // Gallery path: cancels when the device cannot pick photos or when a pick is already
            // running.
            pickPhotoAction = async () =>
            {
                if (mediaService.CanPickPhoto && !IsPickingFile)
                {
                    IsPickingFile = true;
                    await PickPhoto();
                    return;
                }
                this.OnCancelledAction?.Invoke();
            };
            // PDF path has no capability check; it cancels only when a pick is already running.
            pickPDFAction = async () =>
            {
                if (!IsPickingFile)
                {
                    IsPickingFile = true;
                    await PickPdf();
                    return;
                }
                this.OnCancelledAction?.Invoke();
            };
        }

        /// <summary>
        /// Skips the base appearance handling while a file is being picked, for example when the
        /// capture modal or system picker closes and the page shows again.
        /// </summary>
        public override void OnAppearing()
        {
            if (!IsPickingFile)
                base.OnAppearing();
        }

        /// <summary>
        /// The base call comes first, and the check below reads FileRequestConfig, not config, so
        /// it depends on what that call stored. Any failure, including an unsupported request type,
        /// is logged and its message sent through OnErrorAction.
        /// </summary>
        public override void GetMediaFile(string config, Action<NeoMediaFile> isFinishedAction, Action onCancelledAction, Action<string> onErrorAction, System.Threading.CancellationTokenSource tokenSource)
        {
            App.Logger.Debug("ExpenseNeoWebViewModel.GetMediaFile", $"{this.TargetUri}");

            base.GetMediaFile(config, isFinishedAction, onCancelledAction, onErrorAction, tokenSource);

            try
            {
                if (string.IsNullOrEmpty(FileRequestConfig))
                    throw new ArgumentNullException("[missing config]");

                // Camera_Gallery and Camera both go to photo capture. Unsupported and any other
                // value throw, which the catch below turns into an error report.
                switch (config.TryParseEnum<NeoFileRequestTypes>())
                {
                    case NeoFileRequestTypes.Camera_Gallery:
                        takePhotoAction?.Invoke();
                        break;
                    case NeoFileRequestTypes.Camera:
                        takePhotoAction?.Invoke();
                        break;
                    case NeoFileRequestTypes.Gallery:
                        pickPhotoAction?.Invoke();
                        break;
                    case NeoFileRequestTypes.Pdf:
                        pickPDFAction?.Invoke();
                        break;
                    case NeoFileRequestTypes.Unsupported:
                    default:
                        throw new Exception("[configuration not supported]");
                }
            }
            catch (Exception e)
            {
                App.LogNativeError("ExpenseNeoWebViewModel.GetMediaFile", e);
                App.Logger.Error("ExpenseNeoWebViewModel.GetMediaFile", e);
                this.OnErrorAction?.Invoke(e.Message);
            }

        }

        /// <summary>
        /// Subscribes to "CropPic" before pushing the capture modal so the result cannot arrive
        /// unheard. The handler unsubscribes first, so only one result is taken. It then closes the
        /// modal and either cancels on a null file or resizes the file and completes. IsPickingFile
        /// is cleared only in the catch.
        /// </summary>
        async System.Threading.Tasks.Task TakePhoto(bool allowGallery = false, bool allowPDF = false)
        {
            try
            {
                IsPickingFile = true;
                App.Logger.Debug($"ExpenseNeoWebViewModel.TakePhoto", $"{TargetUri}");
                MessagingCenter.Subscribe<CaptureReceiptViewModel, NeoMediaFile>(this, "CropPic", async (CaptureReceiptViewModel sender, NeoMediaFile file) =>
                {
                    MessagingCenter.Unsubscribe<CaptureReceiptViewModel, NeoMediaFile>(this, "CropPic");
                    await Navigation.PopModalAsync(true);

                    if (file == null)
                    {
                        this.OnCancelledAction?.Invoke();
                    }
                    else
                    {

                        OnFileSelectCompleted(await mediaService.ResizeNativeNeoMediaFile(this.fileSystem, file));
                    }

                }, null);
                await Navigation.PushModalAsync(typeof(CaptureReceiptViewModel), null, null, true, true);
            }
            catch (Exception e)
            {
                // Clearing the flag on failure lets the next request start a capture again.
                GARTEDOR.Mobile.App.LogNativeError("ExpenseNeoWebViewModel.TakePhoto", e);
                this.OnCancelledAction?.Invoke();
                IsPickingFile = false;
            }

        }

        /// <summary>
        /// A null result from the picker counts as a user cancel. The chosen image is converted to
        /// a NeoMediaFile before completion, and the finally block clears IsPickingFile on every
        /// path.
        /// </summary>
        async System.Threading.Tasks.Task PickPhoto()
        {
            try
            {
                App.Logger.Debug($"NeoWebViewModel.PickPhoto", $"{TargetUri}");
                var mediaFile = await mediaService.PickPhoto();
                if (mediaFile == null)
                {
                    this.OnCancelledAction?.Invoke();
                    return;
                }
                NeoMediaFile neoMediaFile = await mediaService.ToNeoMediaFileForImages(this.fileSystem, mediaFile);
                OnFileSelectCompleted(neoMediaFile);

            }
            catch (Exception e)
            {
                GARTEDOR.Mobile.App.LogNativeError("ExpenseNeoWebViewModel.PickPhoto", e);
                this.OnCancelledAction?.Invoke();
            }
            finally
            {
                IsPickingFile = false;
            }

        }

        /// <summary>
        /// Same flow as PickPhoto, but uses the PDF picker and PDF conversion.
        /// </summary>
        async System.Threading.Tasks.Task PickPdf()
        {
            try
            {
                App.Logger.Debug($"ExpenseNeoWebViewModel.PickPdf", $"{TargetUri}");
                var mediaFile = await mediaService.PickPDF();
                if (mediaFile == null)
                {
                    this.OnCancelledAction?.Invoke();
                    return;
                }
                NeoMediaFile neoMediaFile = await mediaService.ToNeoMediaFileForPDF(this.fileSystem, mediaFile);
                OnFileSelectCompleted(neoMediaFile);

            }
            catch (Exception e)
            {
                GARTEDOR.Mobile.App.LogNativeError("ExpenseNeoWebViewModel.PickPdf", e);
                this.OnCancelledAction?.Invoke();
            }
            finally
            {
                IsPickingFile = false;
            }
        }

        /// <summary>
        /// Does nothing while the app is suspended or not activated. With a TargetUri it sends the
        /// web view the address for the current state, then resets the state to Default, so an
        /// entry such as CreateReport is used for one load only. Without a TargetUri it starts
        /// renewal, which sets TargetUri in RegenerateRequest.
        /// </summary>
        public override void SetupContent()
        {
            if (App.IsSuspended || Settings.ActivationState == ActivationState.NotActivated)
            {
                return;
            }
            App.Logger.Debug("ExpenseNeoWebviewModel.SetupContent", GetUri()?.AbsoluteUri ?? "");

            if (TargetUri != null)
            {
                MessagingCenter.Send(this, "MSG_NEOWEBVIEW_LOAD_URL", GetUri().AbsoluteUri);
                ResetTodefaultExpenseState();
            }
            else
            {
                OnAuthenticationExpired();
            }
        }

        /// <summary>
        /// For example, state CreateReport returns CreateReportUri. Any state not listed, Default
        /// included, returns DefaultExpenseUri.
        /// </summary>
        private Uri GetUri()
        {
            switch (App.ExpenseWebViewState)
            {
                case ExpenseWebViewStates.CreateSimpleLine:
                    return CreateSimpleLineUri;
                case ExpenseWebViewStates.CreateOCRLine:
                    return CreateOCRLineUri;
                case ExpenseWebViewStates.CreateReport:
                    return CreateReportUri;
                case ExpenseWebViewStates.ExpenseBox:
                    return OpenExpenseBoxTabUri;
                default:
                    return DefaultExpenseUri;
            }
        }

        private void ResetTodefaultExpenseState()
        {
            App.ChangeExpenseWebViewStateTo(ExpenseWebViewStates.Default, true);
        }

        /// <summary>
        /// The sign-in check runs only while Client reports a connection.
        /// </summary>
        public override void OnNavigating(NavigationArgs args)
        {
            App.Logger.Debug("ExpenseNeoWebviewModel.OnNavigating", $"{args?.Uri}");
            if (Client.IsConnected)
            {
                var targetLocation = args.Uri.AbsoluteUri;

                // Any address that contains login or logon, such as the portal's redirect to its
                // sign-in page, means the session expired. The navigation is cancelled and renewal
                // runs off the callback thread so the web view is not blocked.
                if (targetLocation.Contains("login") || targetLocation.Contains("logon"))
                {
                    args.Cancel = true;

                    Task.Factory.StartNew(() =>
                    {
                        OnAuthenticationExpired();
                    });

                }
            }
            // Set even when the navigation was just cancelled above.
            DidNavigate = true;
        }

        /// <summary>
        /// Sets IsBusy, which this method does not clear, and clears DidNavigate so the iOS loop
        /// waits for a new navigation. It calls Authenticate only when the token is invalid and
        /// regenerates the request only if the token is valid afterward; otherwise nothing is
        /// reloaded.
        /// </summary>
        public override void OnAuthenticationExpired()
        {
            App.Logger.Debug("ExpenseNeoWebviewModel.OnAuthenticationExpired", $"{TargetUri}");
            if (isRenewingCookies)
                return;

            isRenewingCookies = true;
            IsBusy = true;
            DidNavigate = false;

            // Counts iOS regeneration attempts inside the background task.
            int iOSReauthCounter = 0;
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    if (Client.IsTokenInvalid)
                        await Client.Authenticate();

                    if (!Client.IsTokenInvalid)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            // Up to three attempts 500 ms apart. If no navigation is seen,
                            // attempts 1, 2 and 3 run over about 1.5 s, the counter ends at 3 and
                            // an exception is thrown. If a navigation follows the second attempt,
                            // the loop ends at 2 without throwing.
                            while (!DidNavigate && (iOSReauthCounter < 3))
                            {
                                iOSReauthCounter++;
                                RegenerateRequest();
                                await Task.Delay(500);
                            }
                            if (iOSReauthCounter >= 3)
                            {
                                throw new Exception($"OnAuthenticationExpired failed {iOSReauthCounter} times");
                            }
                        }
                        else
                        {
                            RegenerateRequest();
                        }
                    }
                }
                finally
                {
                    // Cleared on every path, including a failed or throwing sign-in, so a later
                    // expiry signal renews again.
                    isRenewingCookies = false;
                }
            });

        }

        /// <summary>
        /// Picks the address for the current state, builds cookies for that address, then resets
        /// the state to Default. CookieContainer is announced before TargetUri, so a listener that
        /// loads on the TargetUri change already has the new cookies.
        /// </summary>
        private void RegenerateRequest()
        {

            TargetUri = GetUri();
            CookieContainer = CookieService.GenerateCookieContainer(TargetUri);

            ResetTodefaultExpenseState();

            OnPropertyChanged(nameof(CookieContainer));
            OnPropertyChanged(nameof(TargetUri));
        }

        /// <summary>
        /// Under syncLock, no reload happens while a file pick is running. A set IsUriOpened is
        /// used up once: it is cleared and that one reload is skipped. The base reload runs outside
        /// the lock.
        /// </summary>
        public override void ReconnectAndReload()
        {
            lock (syncLock)
            {
                if (IsPickingFile)
                    return;

                if (IsUriOpened)
                {
                    IsUriOpened = false;
                    return;
                }
            }

            base.ReconnectAndReload();
        }
    }
}
