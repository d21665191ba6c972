/*
 * A PullToRefreshLayout subclass that adds no members or behaviour of its own.
 */
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;
using GARTEDOR.Mobile.ViewModels;

namespace GARTEDOR.Mobile.Views.Controls
{
    public class PullToRefreshContainer : PullToRefreshLayout
    {
        public PullToRefreshContainer()
        {
        }
    }
}
