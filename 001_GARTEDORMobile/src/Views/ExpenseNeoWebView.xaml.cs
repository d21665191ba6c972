/*
 * Hosts a platform-specific web view for the expense module and wires it to its view model both
 * ways. The constructor builds an IOSWebView or AndroidWebView and binds its address and cookie
 * container to the view model's TargetUri and CookieContainer. It also subscribes to a message
 * that tells the page to load a new URL. Named callbacks raised by page script are routed to
 * view-model methods. File requests go from the page through GetMediaFile and come back to the
 * page as chunks passed to script functions. The callbacks read ViewModel, so they depend on a
 * binding context having been set first.
 */
using System;
using System.Threading;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views.Controls;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views
{
    public partial class ExpenseNeoWebView : BaseContentPage, IView<ExpenseNeoWebViewModel>
    {
        BaseWebView webview;
        bool isFilePickerRunning = false;
        ExpenseNeoWebViewModel viewModel;

        public ExpenseNeoWebViewModel ViewModel
        {
            get { return viewModel; }
            set
            {
                if (Equals(viewModel, value)) return;
                viewModel = value;
                OnPropertyChanged(nameof(ViewModel));
            }
        }

        public ExpenseNeoWebView()
        {
            InitializeComponent();

            // Any platform other than iOS gets the Android view, which is bound through its own
            // SourceProperty rather than BaseWebView.UriProperty.
            if(Device.RuntimePlatform == "iOS"){
                webview = new IOSWebView()
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                webview.SetBinding(BaseWebView.UriProperty, "TargetUri");
            } else {
                webview = new AndroidWebView()
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                ((AndroidWebView)webview).SetBinding(AndroidWebView.SourceProperty, "TargetUri");
            }

            webview.SetBinding(BaseWebView.CookieContainerProperty, "CookieContainer");

            webViewContainer.Content = webview;

            // SerializeObject turns the URL into a quoted, escaped JavaScript string literal, so
            // quotes or backslashes in it stay inside the location.assign argument; a null URL
            // becomes an empty string.
            MessagingCenter.Subscribe<ExpenseNeoWebViewModel,string>(this, "MSG_NEOWEBVIEW_LOAD_URL",(expenseNeoVM,urlToUse)=>{
                Device.BeginInvokeOnMainThread(() => {
                    webview.InjectJavaScript($"location.assign({JsonConvert.SerializeObject(urlToUse ?? string.Empty)});");
                });
            });

            // Handle Native Hooks

            webview.RegisterCallback("print", (args) => {
                webview.Print();
            });

            webview.RegisterCallback ("authenticationExpired", (args) => {
                ViewModel.OnAuthenticationExpired ();
            });

            webview.RegisterCallback("openURL",(args)=>{
                ViewModel.OnOpenURL(args);
            });

            webview.Navigating += (object o, NavigationArgs e) => {
                ViewModel.OnNavigating(e);
            };

            webview.NavigationFailed += (object o, EventArgs e) => {
                ViewModel.OnNavigationFailed();
            };

            // Only on Android is the page given a mobility object, and only if it has none; each
            // of its functions forwards the call to Native under a matching callback name.
            // OnLoadCompleted then runs on the main thread on every platform.
            webview.LoadFinished += (object o, EventArgs e) => {
                Device.BeginInvokeOnMainThread(() => {
                    if(Device.RuntimePlatform == "Android"){
                        webview.InjectJavaScript("if (typeof(mobility) === 'undefined') { mobility = { forceBackToNative: function() { Native('forceBackToNative'); }, authenticationExpired: function() {Native('authenticationExpired');},openURL: function(url) {Native('openURL', url);},closeNeoModule: function(type) {Native('closeNeoModule', type);},sendMessage: function(functionName, args) {Native(functionName, args);}, requestFile: function(args) {Native('requestFile', args);}, abortUpload: function() {Native('abortUpload');}} }");
                    }
                    ViewModel.OnLoadCompleted();
                });
            };

            webview.RegisterCallback("requestFile", (config) => {

                if(ViewModel.IsPickingFile) return; //Block multiple calls to requestFile

                // Three outcome handlers follow: success, cancel and error. Each clears
                // IsPickingFile on the main thread. An exception while sending chunks is logged
                // and invokes OnCancelledAction without clearing the flag.
                ViewModel.GetMediaFile(config, (file) => {
                    // Chunks are computed in the callback before switching to the main thread, and
                    // each one is passed in order to mobility.requestFileCompleted.
                    var chunks = file.GetChunks();
                    Device.BeginInvokeOnMainThread(() => {
                        try
                        {
                            foreach (var c in chunks)
                            {
                                webview.CallJsFunction($"mobility.requestFileCompleted", c);
                            }
                            ViewModel.IsPickingFile = false;
                        }
                        catch(Exception ex)
                        {
                            App.LogNativeError(nameof(ExpenseNeoWebView) + ".RegisterCallback(requestFile)", ex);
                            ViewModel.OnCancelledAction?.Invoke();
                        }
                    });
                }, () => {
                    Device.BeginInvokeOnMainThread(() => {
                        webview.InjectJavaScript($"mobility.requestFileCanceled()");
                        ViewModel.IsPickingFile = false;
                    });
                }, (error) => {
                    Device.BeginInvokeOnMainThread(() => {
                        webview.CallJsFunction($"mobility.requestFileError", error);
                        ViewModel.IsPickingFile = false;
                    });
                }, new CancellationTokenSource());
        
            });

            webview.RegisterCallback("abortUpload", (args) => {
                ViewModel.HandleUploadAbort();
            });
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the page stays unless BackCommand
        /// navigates away.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ViewModel?.BackCommand?.Execute(null);
            return true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null binding context leaves the previous view model in place.
            if (this.BindingContext != null)
            {
                ViewModel = this.BindingContext as ExpenseNeoWebViewModel;
            }
        }
    }
}
