/*
 * Activation page that keeps a two-tab bar and its view model in step both ways: a tap on the bar
 * passes the selected tab to the view model, and a change to the view model's ActiveTab moves the
 * bar back through IsTab1Active. The view model comes from the binding context, and the hardware
 * back button runs the view model's BackCommand instead of leaving the page.
 */
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views.Controls;
using GARTEDOR.Mobile.Views.Controls.ContentViews;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views
{
    public partial class AlternateActivationView : BaseContentPage, IView<AlternateActivationViewModel>
    {
        AlternateActivationViewModel viewModel;
        System.ComponentModel.PropertyChangedEventHandler activeTabHandler;

        public AlternateActivationViewModel ViewModel
        {
            get { return viewModel; }
            set
            {
                if (Equals(viewModel, value)) return;
                viewModel = value;
                OnPropertyChanged(nameof(ViewModel));
            }
        }

        public AlternateActivationView()
        {
            InitializeComponent();
            tabbedBar.SelectCommand = new Command(() => {
                // The tab enum is cast to its integer value before it reaches SetActiveTab.
                var selectedTab = (int)tabbedBar.SelectedTab;
                ViewModel?.SetActiveTab(selectedTab);
            });

            activationNumberField.Next = clientIdField;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The handler leaves the previous view model, so only the current one drives the tab bar.
            if(ViewModel != null)
            {
                ViewModel.PropertyChanged -= activeTabHandler;
            }
            if(this.BindingContext != null)
            {
                ViewModel = this.BindingContext as AlternateActivationViewModel;
                // The lambda is stored in activeTabHandler so the next binding-context change can
                // detach this exact delegate.
                ViewModel.PropertyChanged += activeTabHandler = (s, e) => {
                    if(e.PropertyName == nameof(AlternateActivationViewModel.ActiveTab))
                    {
                        tabbedBar.SelectedTab = ViewModel.IsTab1Active ? TabbedBar.Tabs.Tab1 : TabbedBar.Tabs.Tab2;
                    }
                };
            }
        }

        protected override bool OnBackButtonPressed()
        {
            ViewModel?.BackCommand?.Execute(null);
            return true;
        }
    }
}
