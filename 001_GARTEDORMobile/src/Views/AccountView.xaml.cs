/*
 * Account page whose layout and bindings InitializeComponent builds from its XAML.
 */
using GARTEDOR.Mobile.Views.Controls;

namespace GARTEDOR.Mobile.Views
{
    public partial class AccountView : BaseContentPage
    {
        public AccountView()
        {
            InitializeComponent();
        }
    }
}
