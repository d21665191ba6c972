/*
 * Extends FontLabelRenderer, so an OnboardingLabel gets the inherited line spacing plus a line
 * limit taken from its Lines property.
 */
using Android.Content;
using Xamarin.Forms;
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(OnboardingLabel), typeof(GARTEDOR.Mobile.Renderers.OnboardingLabelRenderer))]

namespace GARTEDOR.Mobile.Renderers
{
    public class OnboardingLabelRenderer : FontLabelRenderer
    {
        public OnboardingLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Element == null)
            {
                return;
            }
            
            var localControl = (OnboardingLabel)Element;

            if (localControl == null)
            {
                return;
            }

            // Lines == 1 turns on single-line mode. Any other value, e.g. 3, caps wrapping at that
            // many lines.
            Control.SetSingleLine(localControl.Lines == 1);
            Control?.SetMaxLines(localControl.Lines);
        }
    }
}
