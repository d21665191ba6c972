/*
 * Account sync page that sets its warning and no-network images from shared image resources in
 * code, and blocks the hardware back button.
 */
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views
{
    public partial class AccountSyncView : BaseContentPage
    {
        public AccountSyncView()
        {
            InitializeComponent();
            warningImage.Source = GARTEDOR.Mobile.Resources.ImageResources.Warning;
            noNewtworkImage.Source = GARTEDOR.Mobile.Resources.ImageResources.No_Network_White;
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
