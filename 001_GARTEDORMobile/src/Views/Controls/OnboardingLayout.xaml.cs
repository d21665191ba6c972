/*
 * Code-behind for a StackLayout whose content is loaded from XAML.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARTEDOR.Mobile.Views.Controls
{
	public partial class OnboardingLayout : StackLayout
	{
		public OnboardingLayout()
		{
			InitializeComponent();
		}
	}
}
