// Stands in for Android.Webkit of Mono.Android: a web view without a script engine. It loads a page's document over HTTP with the cookie
// manager's cookies and reports the load to its client; the scripts it is asked to run are kept, and the host plays the page by calling
// the objects the app exposes to it (CallJavascriptInterface).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public class CookieManager : Java.Lang.Object
    {
        readonly CookieContainer cookies = new CookieContainer();
        bool accept = true;

        public static CookieManager Instance { get; } = new CookieManager();

        public bool AcceptCookie() => accept;

        public void SetAcceptCookie(bool accept) => this.accept = accept;

        // value is a Set-Cookie header, e.g. "session=abc; path=/".
        public void SetCookie(string url, string value)
        {
            if (accept)
            {
                cookies.SetCookies(new System.Uri(url), value);
            }
        }

        // The Cookie header the web view sends to url.
        public string GetCookie(string url) => cookies.GetCookieHeader(new System.Uri(url));
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public class WebResourceError : Java.Lang.Object
    {
        public WebResourceError(string description) { Description = description; }

        public string Description { get; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        // True keeps the web view from loading the page.
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;

        public virtual void OnPageFinished(WebView view, string url) => view.FinishedUrl = url;

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) => view.Error = error;
    }

    public class WebView : View
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseCookies = false });
        readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        readonly List<string> scripts = new List<string>();
        WebViewClient client = new WebViewClient();
        CancellationTokenSource loading = new CancellationTokenSource();

        public WebView(Context context) : base(context) { }

        // Whether desktop tools may inspect the app's web views.
        public static bool WebContentsDebuggingEnabled { get; private set; }

        public WebSettings Settings { get; } = new WebSettings();

        // The page asked for, and the last page loaded (or failed).
        public string Url { get; private set; }
        public string FinishedUrl { get; internal set; }
        public WebResourceError Error { get; internal set; }

        // The scripts the page was asked to run, in order.
        public IReadOnlyList<string> Scripts
        {
            get { lock (scripts) return scripts.ToList(); }
        }

        public static void SetWebContentsDebuggingEnabled(bool enabled) => WebContentsDebuggingEnabled = enabled;

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => interfaces[interfaceName] = obj;

        public void EvaluateJavascript(string script, Java.Lang.Object resultCallback)
        {
            lock (scripts) scripts.Add(script);
        }

        // The page calls window.<interfaceName>.<method>(args) on an object the app added.
        public void CallJavascriptInterface(string interfaceName, string method, params string[] args)
        {
            var target = interfaces[interfaceName];
            target.GetType().GetMethods().Single(m => m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null && m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == method).Invoke(target, args);
        }

        // The page goes to url (a link, or a script setting location); the client may keep the web view from loading it.
        public void NavigateFromPage(string url)
        {
            if (!client.ShouldOverrideUrlLoading(this, new Request(Android.Net.Uri.Parse(url))))
            {
                LoadUrl(url);
            }
        }

        public Android.Print.PrintDocumentAdapter CreatePrintDocumentAdapter(string documentName) => new Android.Print.PrintDocumentAdapter(documentName, FinishedUrl ?? Url);

        public void StopLoading() => loading.Cancel();

        // Loads the page's document in the background; the client hears when it is finished or failed.
        public void LoadUrl(string url)
        {
            Url = url;
            loading.Cancel();
            var token = (loading = new CancellationTokenSource()).Token;
            var request = new Request(Android.Net.Uri.Parse(url));
            Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    {
                        var message = new HttpRequestMessage(HttpMethod.Get, url);
                        message.Headers.TryAddWithoutValidation("Cookie", CookieManager.Instance.GetCookie(url));
                        using var response = await http.SendAsync(message, token);
                        foreach (var cookie in response.Headers.TryGetValues("Set-Cookie", out var values) ? values : Enumerable.Empty<string>())
                        {
                            CookieManager.Instance.SetCookie(url, cookie);
                        }
                        response.EnsureSuccessStatusCode();
                    }
                }
                catch (Exception e) when (!token.IsCancellationRequested)
                {
                    client.OnReceivedError(this, request, new WebResourceError(e.Message));
                }
                if (!token.IsCancellationRequested)
                {
                    client.OnPageFinished(this, url);
                }
            });
        }

        class Request : IWebResourceRequest
        {
            public Request(Android.Net.Uri url) { Url = url; }

            public Android.Net.Uri Url { get; }
        }
    }
}

namespace Android.Print
{
    // What a print job prints: a web view's page.
    public class PrintDocumentAdapter : Java.Lang.Object
    {
        internal PrintDocumentAdapter(string documentName, string url)
        {
            DocumentName = documentName;
            Url = url;
        }

        public string DocumentName { get; }
        public string Url { get; }
    }

    public class PrintAttributes : Java.Lang.Object
    {
    }

    // The device's print service: the jobs sent to it, the newest last.
    public class PrintManager : Java.Lang.Object
    {
        readonly List<(string JobName, PrintDocumentAdapter Document)> jobs = new List<(string, PrintDocumentAdapter)>();

        public IReadOnlyList<(string JobName, PrintDocumentAdapter Document)> PrintJobs
        {
            get { lock (jobs) return jobs.ToList(); }
        }

        public void Print(string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes attributes)
        {
            lock (jobs) jobs.Add((printJobName, documentAdapter));
        }
    }
}

namespace Java.Interop
{
    // Names the Java method a managed method is exposed as.
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) { Name = name; }

        public string Name { get; }
    }
}
