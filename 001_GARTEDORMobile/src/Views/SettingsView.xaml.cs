/*
 * Settings page code-behind that copies a SettingsViewModel binding context into ViewModel and
 * lets that view model handle the hardware back button.
 */
using Xamarin.Forms.Xaml;

using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views.Controls;

namespace GARTEDOR.Mobile.Views
{
	public partial class SettingsView : BaseContentPage, IView<SettingsViewModel>
	{
		SettingsViewModel viewModel;

		public SettingsViewModel ViewModel
		{
			get => viewModel;
			set
			{
				if (object.Equals(viewModel, value)) return;
				viewModel = value;
				OnPropertyChanged();
			}
		}

		public SettingsView()
		{
			InitializeComponent();
		}

        protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (BindingContext != null)
				ViewModel = BindingContext as SettingsViewModel;
		}

		/// <summary>
		/// Returning true stops the default Xamarin.Forms back navigation, so the view model's
		/// result decides whether the page closes.
		/// </summary>
		protected override bool OnBackButtonPressed() => ViewModel.OnBackButtonPressed(null);
    }
}
