using GARTEDOR.Mobile.ViewModels;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// Base of the app's pages: titled with the view model's ViewTitle; hands appearing,
    /// disappearing and the back button to the IViewModel bound to the page.
    /// </summary>
    public class BaseContentPage : ContentPage
    {
        public BaseContentPage()
        {
            this.SetBinding(TitleProperty, nameof(ViewModel.ViewTitle));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as IViewModel)?.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as IViewModel)?.OnDisappearing();
        }

        /// <summary>
        /// The view model decides; the page's default back handling is the callback it may run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (!(BindingContext is IViewModel viewModel))
                return base.OnBackButtonPressed();

            var handled = false;
            return viewModel.OnBackButtonPressed(() => handled = base.OnBackButtonPressed()) || handled;
        }

        /// <summary>
        /// Pages with an overlay show it; a page without one has nothing to show.
        /// </summary>
        public virtual void ShowOverlay()
        {
        }
    }
}
