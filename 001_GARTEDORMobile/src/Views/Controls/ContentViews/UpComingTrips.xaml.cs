 /*
  * Code-behind for a content view whose constructor loads its XAML layout through
  * InitializeComponent.
  */
 using System.Runtime.CompilerServices;
 using Xamarin.Forms;
 using Xamarin.Forms.PlatformConfiguration;

namespace GARTEDOR.Mobile.Views.Controls.ContentViews
{
    public partial class UpComingTrips : ContentView
    {
        public UpComingTrips()
        {
            InitializeComponent();
        }
    }
}
