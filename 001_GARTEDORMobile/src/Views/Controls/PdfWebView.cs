/*
 * A WebView with an added bindable Uri string that defaults to null.
 */
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    public class PdfWebView : WebView
    {
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set
            {
                // The comparison is ordinal, so a value that differs only in case still counts as
                // a change.
                if (string.Equals(Uri, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(UriProperty, value);
                OnPropertyChanged(nameof(Uri));
            }
        }

        public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(PdfWebView), null, BindingMode.OneWay);
    }
}
