/*
 * Renders FontLabel as a normal label. When LineSpacing is non-zero, it is applied to the native
 * TextView as a line-spacing multiplier of LineSpacing / 10.
 */
using Android.Content;
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(FontLabel), typeof(GARTEDOR.Mobile.Renderers.FontLabelRenderer))]

namespace GARTEDOR.Mobile.Renderers
{
    public class FontLabelRenderer : LabelRenderer
    {        
        public FontLabelRenderer(Context context) : base(context)
        {
        }
        
        protected FontLabel localControl { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                localControl = (FontLabel)Element;
            }
            
            // localControl keeps the last attached element, so this check also runs when
            // e.NewElement is null. SetLineSpacing takes extra pixels first (1 here), then the
            // multiplier.
            if (localControl.LineSpacing != 0)
            {
                var spacing = localControl.LineSpacing / 10;
                Control.SetLineSpacing(1, (float)spacing);
                UpdateLayout();
            }
        }
    }
}
