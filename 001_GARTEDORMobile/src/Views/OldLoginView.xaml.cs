/*
 * Login page that puts the cursor in the password entry when it appears, drops that focus when it
 * disappears, and keeps the hardware back button from leaving the page.
 */
using GARTEDOR.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARTEDOR.Mobile.Views
{
    public partial class OldLoginView : Controls.BaseContentPage
    {
        public OldLoginView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // No focus is requested while App.IsSuspended is set.
            if (!App.IsSuspended)
            {
                entryPassword.Focus();
            }
        }

        protected override void OnDisappearing()
        {
            entryPassword.Unfocus();

            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true tells Xamarin.Forms the press was handled, so the page is never
            // popped.
            return true;
        }
    }
}
