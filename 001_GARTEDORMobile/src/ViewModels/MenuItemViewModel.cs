/*
 * A bindable entry whose command navigates to a configurable view model type, passing optional
 * parameters, and whose enabled state can follow the client's connection state. Each settable
 * property raises a change notification only when the new value differs, so bindings refresh only
 * on real changes. BadgeValue feeds the computed HasBadge. The constructor wires the navigation
 * command and, for users without CanUseNeoExpense, the connection tracking.
 */
using System;
using System.Windows.Input;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;

// ReSharper disable once CheckNamespace
namespace GARTEDOR.Mobile.ViewModels
{
    public class MenuItemViewModel : ViewModel
    {
        private bool isControlEnabled = true;
        private Type viewModelType;
        private ImageSource image;
        private string imagePath;
        private string text;
        private bool hasBackButton;
        private ICommand itemCommand;
        private object viewModelParameters;
        private int badgeValue;

        public bool IsControlEnabled
        {
            get => isControlEnabled;
            set
            {
                if (isControlEnabled == value)
                    return;

                isControlEnabled = value;
                OnPropertyChanged();
            }
        }

        public Type ViewModelType
        {
            get => viewModelType;
            set
            {
                if (viewModelType == value)
                    return;

                viewModelType = value;
                OnPropertyChanged();
            }
        }

        public ImageSource Image
        {
            get => image;
            set
            {
                if (Equals(image, value))
                    return;

                image = value;
                OnPropertyChanged();                
            }
        }

        public string ImagePath
        {
            get => imagePath;
            set
            {
                // Ordinal comparison: values that differ only in case, such as "Home" and "home",
                // count as a change and raise a notification.
                if (string.Equals(imagePath, value, StringComparison.Ordinal))
                    return;

                imagePath = value;
                OnPropertyChanged();
            }
        }

        public string Text
        {
            get => text;
            set
            {
                if (string.Equals(text, value, StringComparison.Ordinal))
                    return;

                text = value;
                OnPropertyChanged();
            }
        }

        public bool HasBack
        {
            get => hasBackButton;
            set
            {
                if (hasBackButton == value)
                    return;

                hasBackButton = value;
                OnPropertyChanged();
            }
        }

        public ICommand ItemCommand
        {
            get => itemCommand;
            set
            {
                if (Equals(itemCommand, value))
                    return;

                itemCommand = value;
                OnPropertyChanged();
            }
        }

        public object ViewModelParameters
        {
            get => viewModelParameters;
            set
            {
                if (Equals(viewModelParameters, value))
                    return;

                viewModelParameters = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Fixed at true here and separate from IsControlEnabled; a derived class can override it.
        /// </summary>
        public virtual bool IsEnabled => true;

        /// <summary>
        /// Derived, so it has no setter of its own: a BadgeValue of 3 gives true, while 0 or any
        /// negative value gives false.
        /// </summary>
        public bool HasBadge => BadgeValue > 0;

        public int BadgeValue
        {
            get => badgeValue;
            set
            {
                if (badgeValue == value)
                    return;

                badgeValue = value;
                // HasBadge has no backing field, so the BadgeValue setter must announce it;
                // otherwise a badge bound to it would not appear or vanish when the count crosses
                // zero.
                OnPropertyChanged(nameof(HasBadge));
                OnPropertyChanged(nameof(BadgeValue));
            }
        }

        public MenuItemViewModel(
            IBrandingService brandingService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IRestClientService restClientService,
            IDialogService dialogService,
            IStatisticsService statisticsService)
            : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
            // The lambda reads ViewModelType and ViewModelParameters when the command runs, not
            // when it is built, so values set after construction are the ones used.
            ItemCommand = new Command(async () =>
                        await Navigation.NavigateAsync(ViewModelType, args: ViewModelParameters));

            if (!Settings.User.CanUseNeoExpense)
            {
                // Copies the current state once, because the handler below only fires on later
                // property changes.
                IsControlEnabled = Client.IsConnected;

                // The handler runs for any property change on Client, not just IsConnected, and
                // re-reads IsConnected each time; the setter's equality check drops the repeats.
                Client.PropertyChanged += (s, e) => IsControlEnabled = Client.IsConnected;
            }
        }
    }
}
