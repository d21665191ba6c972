// Stand-in for SVG.Forms.Plugin (Xam.Plugins.Forms.Svg): an image naming an SVG embedded in an assembly (nothing draws headless).
using System.Reflection;
using Xamarin.Forms;

namespace SVG.Forms.Plugin.Abstractions
{
    /// <summary>
    /// Nothing is drawn here; the plugin's renderer draws the SVG that SvgPath names.
    /// </summary>
    public class SvgImage : Image
    {
        public static readonly BindableProperty SvgPathProperty =
            BindableProperty.Create(nameof(SvgPath), typeof(string), typeof(SvgImage));

        public static readonly BindableProperty SvgAssemblyProperty =
            BindableProperty.Create(nameof(SvgAssembly), typeof(Assembly), typeof(SvgImage));

        public string SvgPath
        {
            get => (string)GetValue(SvgPathProperty);
            set => SetValue(SvgPathProperty, value);
        }

        public Assembly SvgAssembly
        {
            get => (Assembly)GetValue(SvgAssemblyProperty);
            set => SetValue(SvgAssemblyProperty, value);
        }
    }
}
