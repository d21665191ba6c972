/*
 * Code-behind whose constructor loads this content view's layout from XAML.
 */
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls.ContentViews
{
    public partial class UpComingTripsWhereTo : ContentView
    {
        public UpComingTripsWhereTo()
        {
            InitializeComponent();
        }
    }
}
