using GARTEDOR.Mobile.Resources;
using SVG.Forms.Plugin.Abstractions;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// SVG image read from this app's embedded resources (SvgImageStyle gives the assembly).
    /// </summary>
    public class CrossSvgImage : SvgImage
    {
        public CrossSvgImage()
        {
            SetDynamicResource(StyleProperty, ExtendedResourceDictionary.SvgImageStyle);
        }
    }
}
