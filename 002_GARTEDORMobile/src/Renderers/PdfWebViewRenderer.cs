/*
 * Shows a PdfWebView by loading the bundled pdf.js viewer page from the app assets. The viewer's
 * file query parameter is a file URL under android_asset/Content, built from the element's Uri.
 */
using System;
using Android.Content;
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using WebUtility = System.Net.WebUtility;

[assembly: ExportRenderer(typeof(PdfWebView), typeof(GARTEDOR.Mobile.Renderers.PdfWebViewRenderer))]

namespace GARTEDOR.Mobile.Renderers
{
    public class PdfWebViewRenderer : WebViewRenderer
    {
        public PdfWebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                var webView = (Element as PdfWebView);
                Control.Settings.AllowFileAccessFromFileURLs = true;
                Control.Settings.AllowUniversalAccessFromFileURLs = false;
                // Uri is URL-encoded so a name with spaces or '&' stays one path. For example, "a
                // b.pdf" becomes "a+b.pdf".
                Control.LoadUrl($"file:///android_asset/pdfjs/web/viewer.html?file={$"file:///android_asset/Content/{WebUtility.UrlEncode(webView.Uri)}"}");
            }
        }
    }
}
