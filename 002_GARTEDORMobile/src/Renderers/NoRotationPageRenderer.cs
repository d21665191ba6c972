/*
 * This renderer handles every ContentPage on Android. Whenever it receives a page, it sets the
 * hosting activity's requested orientation from that page's type. It is registered both through
 * the ExportRenderer attribute and through Initialize.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ContentPage), typeof(NoRotationPageRenderer))]

namespace GARTEDOR.Mobile.Renderers
{
    /// <summary>
    /// Holds the screen upright while a page of Constants.NoRotationViews is shown; any other page
    /// follows the user's portrait orientation.
    /// </summary>
    public class NoRotationPageRenderer : PageRenderer
    {
        public NoRotationPageRenderer(Context context) : base(context)
        {
        }

        public static void Initialize() => Xamarin.Forms.Internals.Registrar.Registered.Register(typeof(ContentPage), typeof(NoRotationPageRenderer));

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Context is Activity activity)
            {
                // The page's exact type is looked up, so a subclass of a listed page is held
                // upright only if it is listed itself. The orientation set here stays in place
                // until another page renderer receives an element.
                activity.RequestedOrientation = Constants.NoRotationViews.Contains(e.NewElement.GetType()) ? ScreenOrientation.Portrait : ScreenOrientation.UserPortrait;
            }
        }
    }
}
