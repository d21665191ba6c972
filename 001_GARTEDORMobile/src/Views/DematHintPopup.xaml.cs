/*
 * Loads the popup's layout from its XAML and adds no behaviour of its own.
 */
using GARTEDOR.Mobile.Views.Controls;

namespace GARTEDOR.Mobile.Views
{
    public partial class DematHintPopup : BaseContentPage
    {
        public DematHintPopup()
        {
            InitializeComponent();
        }
    }
}
