/*
 * Hosts a platform-specific web view that loads the address bound from the view model's TargetUri
 * and shares its CookieContainer. Navigation, failure and load-finished events from the web view
 * are forwarded to the view model. On Android, each finished load also injects a script that
 * defines a JavaScript mobility bridge.
 */
using GARTEDOR.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GARTEDOR.Mobile.Views.Controls;

namespace GARTEDOR.Mobile.Views
{
    public partial class OpenUrlWebView : BaseContentPage, IView<OpenUrlWebViewModel>
    {
        private BaseWebView webview;
        private OpenUrlWebViewModel xc;
        public OpenUrlWebViewModel ViewModel
        {
            get
            {
                return xc;
            }
            set
            {
                // Skips equal values, so OnPropertyChanged is raised only when the view model
                // actually changes.
                if (Equals(xc, value))
                {
                    return;
                }
                xc = value;
                OnPropertyChanged("ViewModel");
            }
        }

        public OpenUrlWebView()
        {
            InitializeComponent();

            // The iOS control binds TargetUri to UriProperty, while the Android control binds it
            // to SourceProperty.
            if (Device.RuntimePlatform == Device.iOS)
            {
                webview = new IOSWebView { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                webview.SetBinding(BaseWebView.UriProperty, "TargetUri");
            }
            else
            {
                webview = new AndroidWebView { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                webview.SetBinding(AndroidWebView.SourceProperty, "TargetUri");
            }

            webview.SetBinding(BaseWebView.CookieContainerProperty, nameof(ViewModel.CookieContainer));

            webViewContainer.Content = webview;

            webview.Navigating += (o, e) =>
            {
                ViewModel.OnNavigating(e);
            };

            // The view model is notified before Cleanup runs on the failed web view.
            webview.NavigationFailed += (o, e) =>
            {
                ViewModel.OnNavigationFailed();
                webview.Cleanup();
            };

            webview.LoadFinished += (o, e) =>
            {
                // The script defines mobility only when the page has not already defined it, and
                // routes each of its methods through Native with a command name.
                if (Device.RuntimePlatform != Device.iOS) { // For Android
                    webview.InjectJavaScript("if (typeof(mobility) === 'undefined') { mobility = { forceBackToNative: function() { Native('forceBackToNative'); }, authenticationExpired: function() {Native('authenticationExpired');},openURL: function(url) {Native('openURL', url);},closeNeoModule: function(type) {Native('closeNeoModule', type);},sendMessage: function(functionName, args) {Native(functionName, args);}, requestFile: function(args) {Native('requestFile', args);}, abortUpload: function() {Native('abortUpload');}} }");
                }

                // On Android this runs after the script is injected.
                ViewModel.OnLoadCompleted();
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context keeps the current ViewModel, while a context of another type sets it
            // to null through the as cast.
            if (BindingContext != null)
            {
                ViewModel = BindingContext as OpenUrlWebViewModel;
            }
        }
    }
}
