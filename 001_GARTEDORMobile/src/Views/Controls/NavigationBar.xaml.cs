/*
 * A reusable header bar whose bindable properties turn its back, close, settings, title, logo,
 * divider and no-network parts on or off. Each change reaches OnPropertyChanged, and the switch
 * there maps it onto named XAML elements, so those element names and the property names must stay
 * in step. Several properties write the same elements, so whichever changes last decides what
 * shows. The constructor also adjusts the layout to the platform and device.
 */
using System.Windows.Input;
using System.Runtime.CompilerServices;
using GARTEDOR.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARTEDOR.Mobile.Views.Controls
{
    public partial class NavigationBar : Grid
    {
        /// <summary>
        /// InitializeComponent must run first, since both setup helpers touch titleLabel and
        /// RowDefinitions, which the XAML creates.
        /// </summary>
        public NavigationBar()
        {
            InitializeComponent();
            if (Device.OS == TargetPlatform.Android)
            {
                SetUpAndroidHeader();
            }
            SetupDemoRecognizer();
        }

        /// <summary>
        /// Bindings and XAML assign through SetValue, which raises OnPropertyChanged with the name
        /// registered here, so each registered name must equal the nameof used in the switch below.
        /// </summary>
        public static readonly BindableProperty GoBackCommandProperty = BindableProperty.Create(
            "GoBackCommand", typeof(ICommand), typeof(NavigationBar), null, BindingMode.OneWay);
        public ICommand GoBackCommand
        {
            get { return (ICommand)GetValue(GoBackCommandProperty); }
            set
            {
                // Returning early on an equal value skips the handler, so on a new instance,
                // setting a property to its default leaves the element's XAML visibility
                // untouched.
                if (Equals(GoBackCommand, value))
                {
                    return;
                }
                SetValue(GoBackCommandProperty, value);
                OnPropertyChanged();
            }
        }


        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.Create(
            "HasBackButton", typeof(bool), typeof(NavigationBar), false, BindingMode.OneWay);

        public bool HasBackButton
        {
            get { return (bool)GetValue(HasBackButtonProperty); }
            set
            {
                if (HasBackButton == value)
                {
                    return;
                }
                SetValue(HasBackButtonProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty HasSettingsProperty = BindableProperty.Create(
            "HasSettingsButton", typeof(bool), typeof(NavigationBar), false, BindingMode.OneWay);

        public bool HasSettingsButton
        {
            get { return (bool)GetValue(HasSettingsProperty); }
            set
            {
                if (HasSettingsButton == value)
                {
                    return;
                }

                SetValue(HasSettingsProperty, value);
                OnPropertyChanged();
            }
        }



        public static readonly BindableProperty IsHomeBarProperty = BindableProperty.Create(
            "IsHomeBar", typeof(bool), typeof(NavigationBar), false, BindingMode.OneWay);

        public bool IsHomeBar
        {
            get { return (bool)GetValue(IsHomeBarProperty); }
            set
            {
                if (IsHomeBar == value)
                {
                    return;
                }
                SetValue(IsHomeBarProperty, value);
                OnPropertyChanged();
            }
        }


        public static readonly BindableProperty IsSimpleTitleProperty = BindableProperty.Create(
            "IsSimpleTitle", typeof(bool), typeof(NavigationBar), false, BindingMode.OneWay);

        public bool IsSimpleTitle
        {
            get { return (bool)GetValue(IsSimpleTitleProperty); }
            set
            {
                if (IsSimpleTitle == value)
                {
                    return;
                }
                SetValue(IsSimpleTitleProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty IsPreLogInProperty = BindableProperty.Create(
            "IsPreLogIn", typeof(bool), typeof(NavigationBar), false,
            BindingMode.OneWay);

        public bool IsPreLogIn
        {
            get { return (bool)GetValue(IsPreLogInProperty); }
            set
            {
                if (IsPreLogIn == value)
                {
                    return;
                }
                SetValue(IsPreLogInProperty, value);
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Unlike the others this defaults to true, but a default never reaches OnPropertyChanged,
        /// so noNetworkContainer keeps its XAML visibility until HasNoNetwork actually changes.
        /// </summary>
        public static readonly BindableProperty HasNoNetworkProperty = BindableProperty.Create(
            "HasNoNetwork", typeof(bool), typeof(NavigationBar), true,
            BindingMode.OneWay);

        public bool HasNoNetwork
        {
            get => (bool)GetValue(HasNoNetworkProperty);
            set
            {
                if (HasNoNetwork == value)
                {
                    return;
                }
                SetValue(HasNoNetworkProperty, value);
                OnPropertyChanged();
            }
        }

        private void SetupDemoRecognizer()
        {
            if (Device.OS != TargetPlatform.iOS)
            {
                return;
            }
            // Five taps on the title run the SetDemoModeCommand of the bound context; if the
            // context has no such property, the command stays null and taps do nothing.
            var tapGestureRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 5 };
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "SetDemoModeCommand");
            titleLabel.GestureRecognizers.Add(tapGestureRecognizer);
        }

        private void SetUpAndroidHeader()
        {
            // Only non-phone Android devices get the first row set to 64 units; Android phones
            // keep the height from the XAML.
            if (Device.Idiom != TargetIdiom.Phone)
            {
                RowDefinitions[0].Height = new GridLength(64);
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Other names, such as those of Grid's own properties, get only the base handling.
            switch (propertyName)
            {
                case nameof(HasBackButton):
                    backContainer.IsVisible = HasBackButton;
                    return;
                // For example, HasSettingsButton true shows accountContainer and hides
                // backContainer; false shows backContainer only when there is no modal back.
                case nameof(HasSettingsButton):
                    accountContainer.IsVisible = HasSettingsButton;
                    // Reads ShowModalBack from a ViewModel context; any other context type, or
                    // none yet, counts as no modal back.
                    backContainer.IsVisible = !HasSettingsButton && !((BindingContext as ViewModel)?.ShowModalBack ?? false);
                    return;
                // IsHomeBar and IsPreLogIn both set titleLabel and logoImage, so changing one
                // after the other overrides the first one's choice.
                case nameof(IsHomeBar):
                    titleLabel.IsVisible = !IsHomeBar;
                    logoImage.IsVisible = IsHomeBar;
                    return;
                case nameof(IsSimpleTitle):
                    // Turning IsSimpleTitle off shows back, close and account together, undoing
                    // any earlier HasBackButton or HasSettingsButton choice.
                    backContainer.IsVisible = !IsSimpleTitle;
                    closeContainer.IsVisible = !IsSimpleTitle;
                    accountContainer.IsVisible = !IsSimpleTitle;
                    return;
                case nameof(IsPreLogIn):
                    titleLabel.IsVisible = !IsPreLogIn;
                    logoImage.IsVisible = IsPreLogIn;
                    divider.IsVisible = !IsPreLogIn;
                    return;
                // One command serves both buttons, so back and close trigger the same action.
                case nameof(GoBackCommand):
                    backButton.Command = GoBackCommand;
                    closeButton.Command = GoBackCommand;
                    return;
                case nameof(HasNoNetwork):
                    noNetworkContainer.IsVisible = HasNoNetwork;
                    return;
            }
        }

        /// <summary>
        /// Exposes the XAML back button itself, so callers can reach it directly and not only
        /// through GoBackCommand.
        /// </summary>
        public ContentButton BackButton
        {
            get { return backButton; }
        }
    }
}
