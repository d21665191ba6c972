/*
 * Code-behind for a page that keeps a typed view model in step with its binding context and hands
 * hardware back-button presses to that view model.
 */
using Xamarin.Forms.Xaml;

using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views.Controls;

namespace GARTEDOR.Mobile.Views
{
	public partial class PrivacyPolicyView : BaseContentPage, IView<PrivacyPolicyViewModel>
    {
		PrivacyPolicyViewModel viewModel;
		public PrivacyPolicyViewModel ViewModel
		{
			get => viewModel;
			set
			{
				// Assigning the same instance again returns early, so no change notification is
				// raised.
				if (object.Equals(viewModel, value)) return;
				viewModel = value;
				OnPropertyChanged();
			}
		}

		public PrivacyPolicyView()
		{
			InitializeComponent();
		}

        protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (BindingContext != null)
				ViewModel = BindingContext as PrivacyPolicyViewModel;
		}

		protected override bool OnBackButtonPressed() => ViewModel.OnBackButtonPressed(null);

    }
}
