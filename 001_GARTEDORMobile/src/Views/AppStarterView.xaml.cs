/*
 * Startup page that gives ssoLoaderContainer a black background at half opacity.
 */
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views
{
    public partial class AppStarterView : BaseContentPage
    {
        public AppStarterView()
        {
            InitializeComponent();
            ssoLoaderContainer.BackgroundColor = Color.FromRgba(0,0,0,0.5);
        }
    }
}
