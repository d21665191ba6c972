/*
 * Three states, Normal, Error and Success, declared beside the content-aware view.
 */
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls.ContentViews
{
    public enum ContentAwareStates
    {
        Normal,
        Error,
        Success
    }
}
