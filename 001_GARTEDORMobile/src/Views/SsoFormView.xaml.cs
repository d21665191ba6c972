/*
 * Shows a single sign-on configuration form. The constructor sets the Next property of the client
 * id and name id fields, forming the chain client id, name id, advised IdP.
 * OnBindingContextChanged stores the context as the view model. The back button runs BackCommand
 * and returns true.
 */
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views.Converters;
using GARTEDOR.Mobile.Views.Controls;
using GARTEDOR.Mobile.Views.Controls.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARTEDOR.Mobile.Views
{
    public partial class SsoFormView : BaseContentPage, IView<SsoFormViewModel>
    {
        #region Private Fields

        private SsoFormViewModel viewModel;

        #endregion

        #region Properties

        public SsoFormViewModel ViewModel
        {
            get => viewModel;
            set
            {
                if (Equals(viewModel, value))
                    return;

                viewModel = value;
                this.OnPropertyChanged();
            }
        }
        
        #endregion

        #region Constructors

        public SsoFormView()
        {
            InitializeComponent();

            // Both Next links are set after InitializeComponent, because the named fields exist
            // only once the XAML is loaded.
            this.appConfigClientId.Next = this.appConfigNameId;
            this.appConfigNameId.Next = this.appConfigAdvisedIdp;
        }

        #endregion

        #region Protected methods

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                ViewModel = BindingContext as SsoFormViewModel;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // BackCommand runs even without a view model or command present, and the press is
            // always consumed.
            this.ViewModel?.BackCommand?.Execute(null);
            return true;
        }

        
        #endregion
    }
}
