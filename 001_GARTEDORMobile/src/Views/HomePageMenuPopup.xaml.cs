/*
 * Loads the menu popup's layout from its XAML and adds no behaviour of its own.
 */
using GARTEDOR.Mobile.Views.Controls;

namespace GARTEDOR.Mobile.Views
{
    public partial class HomePageMenuPopup : BaseContentPage
    {
        public HomePageMenuPopup()
        {
            InitializeComponent();
        }
    }
}
