/*
 * Hosts a platform-specific web view inside webViewContainer and relays its events to
 * NeoWebViewModel. The constructor binds the view to TargetUri and CookieContainer on the binding
 * context and registers named script callbacks. It also wires navigation and load events, each
 * forwarding to a view model method. Handlers read ViewModel only when they fire, and
 * OnBindingContextChanged sets it, so events before a binding context exists have no view model.
 * The back button runs BackCommand instead of closing the page.
 */
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views.Controls;
using GARTEDOR.Mobile.Views.Controls.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARTEDOR.Mobile.Views
{
    public partial class NeoWebView : BaseContentPage, IView<NeoWebViewModel>
    {
        #region Private Fields

        private NeoWebViewModel viewModel;

        bool _isFilePickerRunning;

        BaseWebView webview;

        #endregion

        #region ViewModel

        public NeoWebViewModel ViewModel
        {
            get => viewModel;
            set
            {
                if (Equals(viewModel, value))
                    return;

                viewModel = value;
                this.OnPropertyChanged();
            }
        }

        #endregion

        #region Constructors

        public NeoWebView()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                this.webview = new IOSWebView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };

                // The path is relative to the binding context, so the address is applied once
                // OnBindingContextChanged supplies one.
                this.webview.SetBinding(BaseWebView.UriProperty, "TargetUri");
            }
            else
            {
                this.webview = new AndroidWebView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };

                // Android binds through SourceProperty instead of UriProperty.
                this.webview.SetBinding(AndroidWebView.SourceProperty, "TargetUri");
            }


            // Applies to both platforms, because webview is typed as BaseWebView.
            this.webview.SetBinding(BaseWebView.CookieContainerProperty, "CookieContainer");


            this.webViewContainer.Content = this.webview;

            // The name must match the string the page's script passes when calling back to native
            // code.
            this.webview.RegisterCallback("print", (args) =>
            {
                this.webview.Print();
            });

            this.webview.RegisterCallback("authenticationExpired", (args) =>
            {
                ViewModel.OnAuthenticationExpired();
            });

            this.webview.RegisterCallback("openURL", (args) =>
            {
                // The callback arguments are passed through unchanged.
                ViewModel.OnOpenURL(args);
            });

            this.webview.Navigating += (o, e) =>
            {
                ViewModel.OnNavigating(e);
            };

            this.webview.NavigationFailed += (o, e) =>
            {
                ViewModel.OnNavigationFailed();
            };

            this.webview.LoadFinished += (o, e) =>
            {
                // Script injection and the view model notification both run on the main thread,
                // whichever thread raised LoadFinished.
                Device.BeginInvokeOnMainThread(() =>
                {

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // The typeof guard keeps an existing mobility object, so a page that
                        // defines its own is not overwritten. Each method calls Native with a name
                        // such as authenticationExpired, openURL or abortUpload, which match
                        // callbacks registered in this constructor.
                        string js = @"if (typeof(mobility) === 'undefined') { mobility = { forceBackToNative: function() { Native('forceBackToNative'); }, authenticationExpired: function() {Native('authenticationExpired');},openURL: function(url) {Native('openURL', url);},closeNeoModule: function(type) {Native('closeNeoModule', type);},sendMessage: function(functionName, args) {Native(functionName, args);}, requestFile: function(args) {Native('requestFile', args);}, abortUpload: function() {Native('abortUpload');}} }";
                        this.webview.InjectJavaScript(js);
                    }
                    // On Android this runs after injection, so the bridge object is in place when
                    // the view model is told the load finished.
                    ViewModel.OnLoadCompleted();
                });
            };

            this.webview.RegisterCallback("abortUpload", (args) =>
            {
                ViewModel.HandleUploadAbort();
            });
        }

        #endregion

        protected override bool OnBackButtonPressed()
        {
            // The null-conditionals let the press be consumed even when no view model or command
            // exists.
            this.ViewModel?.BackCommand?.Execute(null);
            return true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                ViewModel = BindingContext as NeoWebViewModel;
            }
        }
    }
}
