using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// App SVG image whose Source is the embedded resource name; with HasTint the platform paints
    /// it in TintColor.
    /// </summary>
    public class SvgImageView : CrossSvgImage
    {
        public static new readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(SvgImageView),
            propertyChanged: (bindable, oldValue, newValue) => ((SvgImageView)bindable).SvgPath = (string)newValue);

        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(SvgImageView), Color.Default);

        public new string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        public bool HasTint { get; set; }
    }
}
