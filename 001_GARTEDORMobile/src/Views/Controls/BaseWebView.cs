using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// Web view with a JavaScript bridge: the page calls Native(name, args), which the platform
    /// renderer hands to SendCallback, reaching the callback registered under that name. Scripts,
    /// printing and cleanup are requests that the renderer carries out.
    /// </summary>
    public class BaseWebView : View
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(Uri), typeof(BaseWebView));

        public static readonly BindableProperty CookieContainerProperty = BindableProperty.Create(nameof(CookieContainer), typeof(CookieContainer), typeof(BaseWebView));

        readonly Dictionary<string, Action<string>> callbacks = new Dictionary<string, Action<string>>();

        public Uri Uri
        {
            get => (Uri)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }

        public CookieContainer CookieContainer
        {
            get => (CookieContainer)GetValue(CookieContainerProperty);
            set => SetValue(CookieContainerProperty, value);
        }

        public event EventHandler<NavigationArgs> Navigating;

        public event EventHandler NavigationFailed;

        public event EventHandler LoadFinished;

        /// <summary>
        /// Raised with each script the renderer is to run in the page.
        /// </summary>
        public event EventHandler<string> JavaScriptRequested;

        public event EventHandler PrintRequested;

        public event EventHandler CleanupRequested;

        /// <summary>
        /// A later registration under the same name replaces the earlier one.
        /// </summary>
        public void RegisterCallback(string name, Action<string> callback) => callbacks[name] = callback;

        public void InjectJavaScript(string script) => JavaScriptRequested?.Invoke(this, script);

        /// <summary>
        /// Calls a page function with its arguments written as JSON, e.g. fn("a", 2).
        /// </summary>
        public void CallJsFunction(string functionName, params object[] args) =>
            InjectJavaScript($"{functionName}({string.Join(", ", args.Select(a => JsonConvert.SerializeObject(a)))});");

        public void Print() => PrintRequested?.Invoke(this, EventArgs.Empty);

        public void Cleanup() => CleanupRequested?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Called by the renderer for Native(name, args); a name with no callback is ignored.
        /// </summary>
        public void SendCallback(string name, string args)
        {
            if (callbacks.TryGetValue(name, out var callback))
                callback(args);
        }

        /// <summary>
        /// Called by the renderer before it loads uri; true when a handler cancelled the load.
        /// </summary>
        public bool SendNavigating(Uri uri)
        {
            var args = new NavigationArgs { Uri = uri };
            Navigating?.Invoke(this, args);
            return args.Cancel;
        }

        public void SendNavigationFailed() => NavigationFailed?.Invoke(this, EventArgs.Empty);

        public void SendLoadFinished() => LoadFinished?.Invoke(this, EventArgs.Empty);
    }
}
