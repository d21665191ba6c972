/*
 * Tabbed main page that fills its BindingContext with a MainNavigationViewModel from App.Container
 * when none is set. Each new context binds the tab collection to that model's Tabs. Reselecting a
 * tab holding a NavigationPage sends a message asking listeners to pop that tab to its root.
 */
using System.CodeDom.Compiler;
using Autofac;
using GARTEDOR.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARTEDOR.Mobile.Views
{
    public partial class MainNavigationView : GARTEDOR.Mobile.Views.Controls.GenericBottomTabbedPage, IView<MainNavigationViewModel>
    {
        public MainNavigationViewModel ViewModel
        {
            get
            {
                // Reading ViewModel before any context exists creates one, so the getter also has
                // a side effect.
                if (BindingContext == null)
                {
                    BindingContext = App.Container.Resolve<MainNavigationViewModel>();
                }

                return BindingContext as MainNavigationViewModel;
            }
            set
            {
                // Assigning the current model again skips the change notification.
                if (Equals(ViewModel, value))
                {
                    return;
                }

                BindingContext = value;
                OnPropertyChanged();
            }
        }
        private object syncLock = new object();
        public MainNavigationView()
        {
            InitializeComponent();

            BarBackgroundColor = Color.White;
            SelectedTintColor = Color.FromHex("#006FCF");
            UnselectedTintColor = Color.FromHex("#3c4b55");
            this.OnTabReselected += (currentPage) =>
            {
                // Reselect events are handled one at a time under this lock.
                lock (syncLock)
                {

                    if (currentPage is Xamarin.Forms.NavigationPage)
                        MessagingCenter.Send<TabbedPage>(this, "MSG_POP_TAB_TO_ROOT");

                }
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                // The binding uses Tabs as its Source.
                this.SetBinding(Views.Controls.GenericBottomTabbedPage.TabCollectionProperty, new Binding
                {
                    Source = ViewModel.Tabs
                });
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page is not popped.
            return true;
        }
    }
}
