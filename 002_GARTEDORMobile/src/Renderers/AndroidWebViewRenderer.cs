/*
 * Each renderer creates one Android WebView with JavaScript and DOM storage enabled. A Client
 * reports navigation events, and a Bridge is exposed to pages as jsBridge. OnElementChanged moves
 * the property and request subscriptions from the old element to the new one and loads the new
 * Source. Load copies the element's cookies into CookieManager before LoadUrl, and any change to
 * Source or CookieContainer loads the page again. After each page finishes, the Native function is
 * injected, so a page's Native(action, data) call reaches the element's SendCallback on the main
 * thread.
 */
using System;
using System.ComponentModel;
using System.Net;
using Android.Content;
using Android.Print;
using Android.Webkit;
using GARTEDOR.Mobile.Renderers;
using GARTEDOR.Mobile.Views.Controls;
using Java.Interop;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AWebView = Android.Webkit.WebView;

[assembly: ExportRenderer(typeof(AndroidWebView), typeof(AndroidWebViewRenderer))]

namespace GARTEDOR.Mobile.Renderers
{
    /// <summary>
    /// Shows AndroidWebView in an Android web view: loads Source with the element's cookies, runs
    /// its scripts and prints, and joins the page's Native(name, args) to the element's callbacks.
    /// </summary>
    public class AndroidWebViewRenderer : ViewRenderer<AndroidWebView, AWebView>
    {
        /// <summary>
        /// This is the name the Bridge object has in page script. NativeFunction calls jsBridge by
        /// this name, so the two must match.
        /// </summary>
        const string BridgeName = "jsBridge";

        // Defined in every page once it has loaded: the page's way to call the app.
        const string NativeFunction = "function Native(action, data) { jsBridge.invokeAction(action, data === undefined || data === null ? null : (typeof data === 'string' ? data : JSON.stringify(data))); }";

        public AndroidWebViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Registers the same element-to-renderer pairing in code, in addition to the
        /// ExportRenderer attribute.
        /// </summary>
        public static void Initialize() => Xamarin.Forms.Internals.Registrar.Registered.Register(typeof(AndroidWebView), typeof(AndroidWebViewRenderer));

        protected override void OnElementChanged(ElementChangedEventArgs<AndroidWebView> e)
        {
            base.OnElementChanged(e);

            // The native view is created only once. A later element change reuses it and only
            // reloads.
            if (Control == null && e.NewElement != null)
            {
                var webView = new AWebView(Context);
                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.DomStorageEnabled = true;
                webView.SetWebViewClient(new Client(this));
                webView.AddJavascriptInterface(new Bridge(this), BridgeName);
                SetNativeControl(webView);
            }

            // The old element's handlers are removed before the new ones are added, so a replaced
            // element no longer drives this web view.
            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= OnElementPropertyChanged;
                e.OldElement.JavaScriptRequested -= OnJavaScriptRequested;
                e.OldElement.PrintRequested -= OnPrintRequested;
                e.OldElement.CleanupRequested -= OnCleanupRequested;
            }

            if (e.NewElement != null)
            {
                e.NewElement.PropertyChanged += OnElementPropertyChanged;
                e.NewElement.JavaScriptRequested += OnJavaScriptRequested;
                e.NewElement.PrintRequested += OnPrintRequested;
                e.NewElement.CleanupRequested += OnCleanupRequested;
                Load(e.NewElement.Source);
            }
        }

        void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Renewed cookies reload the page in the renewed session.
            if (e.PropertyName == nameof(AndroidWebView.Source) || e.PropertyName == nameof(AndroidWebView.CookieContainer))
            {
                Load(Element.Source);
            }
        }

        /// <summary>
        /// The script runs in the current page, and its result is dropped because no callback is
        /// passed.
        /// </summary>
        void OnJavaScriptRequested(object sender, string script) => Control.EvaluateJavascript(script, null);

        void OnPrintRequested(object sender, EventArgs e)
        {
            var printManager = (PrintManager)Context.GetSystemService(Context.PrintService);
            // The print job and its document are both named "GARTEDOR", and the adapter prints the
            // page as it is currently loaded.
            printManager.Print("GARTEDOR", Control.CreatePrintDocumentAdapter("GARTEDOR"), null);
        }

        void OnCleanupRequested(object sender, EventArgs e) => Control.StopLoading();

        /// <summary>
        /// The element's cookies for the page go to the web view's cookie store first, so the page
        /// opens in the app's session. The view models set the address, then its cookies: a page
        /// loads once the element has cookies.
        /// </summary>
        void Load(Uri uri)
        {
            // Nothing loads when there is no address, when no cookies are set yet, or when
            // SendNavigating returns true. A true result is the same value
            // ShouldOverrideUrlLoading uses to stop a load.
            if (uri == null || Element.CookieContainer == null || Element.SendNavigating(uri))
            {
                return;
            }
            // Only the cookies that CookieContainer matches to this uri are copied. Each one is
            // written as name=value with its path, so it is stored for the page's own address.
            foreach (Cookie cookie in Element.CookieContainer?.GetCookies(uri) ?? new CookieCollection())
            {
                CookieManager.Instance.SetCookie(uri.AbsoluteUri, $"{cookie.Name}={cookie.Value}; path={cookie.Path}");
            }
            // LoadUrl is called only after every cookie has been set, so the first request already
            // carries them.
            Control.LoadUrl(uri.AbsoluteUri);
        }

        class Client : WebViewClient
        {
            readonly AndroidWebViewRenderer renderer;

            public Client(AndroidWebViewRenderer renderer) { this.renderer = renderer; }

            /// <summary>
            /// Every link the page follows is offered to the element first. Returning true stops
            /// the web view from loading it.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(AWebView view, IWebResourceRequest request) => renderer.Element.SendNavigating(new Uri(request.Url.ToString()));

            public override void OnPageFinished(AWebView view, string url)
            {
                base.OnPageFinished(view, url);
                // A new page starts without Native, so the function is defined again after every
                // load. Calls made before the page finishes find no Native.
                view.EvaluateJavascript(NativeFunction, null);
                renderer.Element.SendLoadFinished();
            }

            public override void OnReceivedError(AWebView view, IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);
                // This override is called for failing resources of any kind, not only the main
                // page, so a failing image or script also raises SendNavigationFailed.
                renderer.Element.SendNavigationFailed();
            }
        }

        class Bridge : Java.Lang.Object
        {
            readonly AndroidWebViewRenderer renderer;

            public Bridge(AndroidWebViewRenderer renderer) { this.renderer = renderer; }

            /// <summary>
            /// The attributes make the method callable from page script as jsBridge.invokeAction.
            /// Such calls arrive on a WebView background thread, which is why the element callback
            /// is posted to the main thread.
            /// </summary>
            [JavascriptInterface]
            [Export("invokeAction")]
            public void InvokeAction(string action, string data) => Device.BeginInvokeOnMainThread(() => renderer.Element.SendCallback(action, data));
        }
    }
}
