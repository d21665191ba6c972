/*
 * Edits the single sign-on settings kept in static properties on App. OnAppearing copies the four
 * current values into bindable fields, using fixed defaults for an empty client ID or access URL.
 * SaveConfigCommand writes all four fields back to App and closes the modal through BackCommand.
 * Because the defaults sit in the fields, saving without editing stores them into App.
 */
using System;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;
using System.Windows.Input;
using System.Security;
using GARTEDOR.Mobile.Models.Args;
using GARTEDOR.Mobile.Resources;

namespace GARTEDOR.Mobile.ViewModels
{
    public class SsoFormViewModel : ViewModel
    {
        ICommand saveConfigCommand;
        public ICommand SaveConfigCommand
        {
            get
            {
                return saveConfigCommand;
            }
            set
            {
                if (object.Equals(saveConfigCommand, value))
                {
                    return;
                }
                saveConfigCommand = value;
                OnPropertyChanged(nameof(SaveConfigCommand));
            }
        }


        private string aC_AccessUrl;

        public string AC_AccessUrl
		{
            get { return aC_AccessUrl; }
            set 
            {
                // Ordinal comparison, so a change in case alone still counts as a change and
                // notifies the view.
                if (String.Equals(aC_AccessUrl, value, StringComparison.Ordinal))
                {
                    return;
                }
                aC_AccessUrl = value;
                OnPropertyChanged(nameof(AC_AccessUrl));
			}
        }

        private string aC_ClientId;

        public string AC_ClientId
		{
            get { return aC_ClientId; }
            set
            {
                if (String.Equals(aC_ClientId, value, StringComparison.Ordinal))
                {
                    return;
                }

                aC_ClientId = value;
                OnPropertyChanged(nameof(AC_ClientId));
			}
        }

        private string aC_OptionalNameId;

        public string AC_OptionalNameId
        {
            get { return aC_OptionalNameId; }
            set
            {
                if (String.Equals(aC_OptionalNameId, value, StringComparison.Ordinal))
                {
                    return;
                }
                aC_OptionalNameId = value;
                OnPropertyChanged(nameof(AC_OptionalNameId));
            }
        }

        private string aC_OptionalAdvisedIdp;

        public string AC_OptionalAdvisedIdp
        {
            get { return aC_OptionalAdvisedIdp; }
            set {
                if (String.Equals(aC_OptionalAdvisedIdp, value, StringComparison.Ordinal))
                {
                    return;
                }
                aC_OptionalAdvisedIdp = value;
                OnPropertyChanged(nameof(AC_OptionalAdvisedIdp));
            }
        }

        public SsoFormViewModel(IBrandingService brandingService, INavigationService navigationService, ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService, IStatisticsService statisticsService) 
            : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
			ViewTitle = Resource.SsoForm_ViewTitle;
			BackCommand = new Command(() =>
			{
				Navigation.PopModalAsync(true);
			});

            // All four values are written back, including empty optional ones, and the modal is
            // closed only after they are stored.
            SaveConfigCommand = new Command(() =>
            {
                App.AppConfigSSOUrl = AC_AccessUrl;
                App.AppConfigSSOClientId = AC_ClientId;
                App.AppConfigOptionalNameId = AC_OptionalNameId;
                App.AppConfigOptionalAdvisedIDP = AC_OptionalAdvisedIdp;

                BackCommand.Execute(null);
            });

        }

        /// <summary>
        /// Reloads from App every time the view appears, so edits that were not saved are replaced.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            AC_OptionalNameId = App.AppConfigOptionalNameId;
            AC_OptionalAdvisedIdp = App.AppConfigOptionalAdvisedIDP;
            
            // Null or empty stored values fall back to fixed defaults; the optional fields are
            // copied as they are, null included.
            AC_ClientId = !string.IsNullOrEmpty(App.AppConfigSSOClientId) ? App.AppConfigSSOClientId : "example_id";
            AC_AccessUrl = !string.IsNullOrEmpty(App.AppConfigSSOUrl) ? App.AppConfigSSOUrl : "https://example.com/idp";
        }
    }
}
