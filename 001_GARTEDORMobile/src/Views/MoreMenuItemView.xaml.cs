/*
 * Code-behind for a page that only loads its XAML layout.
 */
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARTEDOR.Mobile.Views
{
	public partial class MoreMenuItemView : BaseContentPage
	{
		public MoreMenuItemView ()
		{
			InitializeComponent ();
		}
	}
}
