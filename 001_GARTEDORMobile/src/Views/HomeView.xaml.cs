/*
 * Home page whose pull-to-refresh container follows the view model's IsRefreshing flag, with the
 * view model taken from the binding context. It blocks the hardware back button, and an overlay
 * shown through ShowOverlay is hidden again each time the page appears.
 */
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views
{
    public partial class HomeView : BaseContentPage, IView<HomeViewModel>
    {
        HomeViewModel viewModel;
        System.ComponentModel.PropertyChangedEventHandler refreshingHandler;

        public HomeViewModel ViewModel
        {
            get { return viewModel; }
            set
            {
                if (Equals(viewModel, value)) return;
                viewModel = value;
                OnPropertyChanged(nameof(ViewModel));
            }
        }

        public HomeView()
        {
            InitializeComponent();
        }

        double widthRequest = 345;
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The handler leaves the previous view model, so a single one follows the current one.
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= refreshingHandler;
            }
            if (this.BindingContext != null)
            {
                ViewModel = this.BindingContext as HomeViewModel;
                // The handler is kept in refreshingHandler so it can be detached on the next
                // binding-context change. It applies the flag through BeginInvokeOnMainThread, so
                // the container is updated on the UI thread whichever thread raised the change.
                ViewModel.PropertyChanged += refreshingHandler = (s, ev) => {
                    if (ev.PropertyName == nameof(ViewModel.IsRefreshing))
                    {
                        Device.BeginInvokeOnMainThread(() => {
                            refreshContainer.IsRefreshing = ViewModel.IsRefreshing;
                        });
                    }
                };
            }

        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }


        public override void ShowOverlay()
        {
            overlay.IsVisible = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Hiding here means an overlay lasts only until the page next appears.
            overlay.IsVisible = false;
        }
    }
}
