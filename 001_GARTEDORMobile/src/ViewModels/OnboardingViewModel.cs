/*
 * Builds a list of onboarding slides, chosen from the user's permissions and the device, and steps
 * through them. BuildOnboarding fills one private list per category and appends each list to the
 * bound OnboardingList. It then shows the slides if any were added. The button command advances
 * OnboardingPosition until the last slide and then runs the close command, which hides the slides
 * and goes back. The category lists outlive a build, so a rebuild must go through ResetAndBuild,
 * which clears them and OnboardingList before building again. IsLastOnboardingItem and
 * OnboardingButtonTitle are computed from the position and the list count, so every change to
 * either must be announced by hand.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class OnboardingViewModel : ViewModel
    {
        #region Constant Strings

        /// <summary>
        /// Image keys: each generic slide gets a 1-based index appended, such as
        /// genericTravelImageKey followed by 1, 2 and 3 for the three travel slides.
        /// </summary>
        public const string biometricImageKey = "OnboardingBiometric";
        public const string genericExpenseImageKey = "GenericOnboardingExpense";
        public const string genericTravelImageKey = "GenericOnboardingTravel";
        public const string genericApprovalImageKey = "GenericOnboardingApproval";
        /// <summary>
        /// Detailed keys: the parent slide uses the key as it stands, and its child slides append
        /// 1, 2 and 3.
        /// </summary>
        public const string detailedExpenseSubKey = "DetailedOnboardingExpense";
        public const string detailedTravelSubKey = "DetailedOnboardingTravel";
        public const string detailedApprovalSubKey = "DetailedOnboardingApproval";

        #endregion

        #region Members

        /// <summary>
        /// Set by BuildOnboarding when at least two of travel, expense and supervision apply;
        /// travel with expense gives true, expense alone gives false.
        /// </summary>
        private bool useDetailedScreens;
        private bool showOnboarding;
        /// <summary>
        /// A plain field with no change notification. It is read only by OnboardingButtonTitle, so
        /// setting it after the title was bound does not refresh the label.
        /// </summary>
        public OnboardingModes Mode;
        private int onboardingPosition;
        private ICommand closeOnboardingCommand;
        private ICommand onboardingButtonCommand;
        #endregion

        #region Properties

        public bool ShowOnboarding
        {
            get => showOnboarding;
            set
            {
                if (showOnboarding == value)
                    return;

                showOnboarding = value;
                OnPropertyChanged();
            }
        }

        public int OnboardingPosition
        {
            get => onboardingPosition;
            set
            {
                if (onboardingPosition == value)
                    return;

                onboardingPosition = value;
                OnPropertyChanged(nameof(IsLastOnboardingItem));
                OnPropertyChanged(nameof(OnboardingButtonTitle));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// With three slides only position 2 is last; with an empty list Count - 1 is -1, so no
        /// position counts as last.
        /// </summary>
        public bool IsLastOnboardingItem => OnboardingPosition == OnboardingList.Count - 1;

        /// <summary>
        /// Before the last slide the label is the next-button text. On the last slide, Settings
        /// mode shows the generic done text and every other mode shows the onboarding done text.
        /// </summary>
        public string OnboardingButtonTitle
        {
            get
            {
                if (!IsLastOnboardingItem)
                    return Resource.Onboarding_Next_Button_Label;

                if (Mode == OnboardingModes.Settings)
                    return Resource.Message_Done;

                return Resource.Onboarding_Done_Button_Label;
            }
        }

        public ICommand CloseOnboardingCommand
        {
            get => closeOnboardingCommand;
            set
            {
                if (Equals(closeOnboardingCommand, value))
                    return;

                closeOnboardingCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand OnboardingButtonCommand
        {
            get => onboardingButtonCommand;
            set
            {
                if (Equals(onboardingButtonCommand, value))
                    return;

                onboardingButtonCommand = value;
                OnPropertyChanged();
            }
        }

        public ObservableRangeCollection<OnboardingModel> OnboardingList
        {
            get => onboardingList;
            set
            {
                if (Equals(onboardingList, value))
                    return;

                onboardingList = value;
                // Replacing the collection changes the count the computed values use; adding to
                // the same instance does not pass through this setter.
                OnPropertyChanged(nameof(IsLastOnboardingItem));
                OnPropertyChanged(nameof(OnboardingButtonTitle));
                OnPropertyChanged();
            }
        }

        #endregion

        #region Constructor

        public OnboardingViewModel(
            IBrandingService brandingService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IRestClientService restClientService,
            IDialogService dialogService,
            IStatisticsService statisticsService) :
            base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
            OnboardingButtonCommand = new Command(() =>
            {
                if (!IsLastOnboardingItem)
                {
                    OnboardingPosition++;
                    return;
                }

                // CloseOnboardingCommand is assigned just after this command is built, but the
                // lambda reads it only when run, so by then it is set.
                CloseOnboardingCommand?.Execute(null);
            });
            
            CloseOnboardingCommand = new Command(() =>
            {
                ShowOnboarding = false;
                BackCommand.Execute(null);
            });
        }

        #endregion

        #region Public Methods

        public void BuildOnboarding()
        {
            // Without settings, or below on a non-phone device or without a user, nothing is built
            // and ShowOnboarding keeps its previous value.
            if (Settings == null)
                return;

            var user = Settings.User;
            if (!App.IsPhone || user == null)
                return;

            var hasSupervision = Settings.UserSettings.HasSupervision;
            useDetailedScreens = (user.CanUseTravel && user.CanUseExpense) || (user.CanUseTravel && hasSupervision) || (user.CanUseExpense && hasSupervision);

            // The call order sets the slide order: expense, travel, approval, then biometrics.
            if (user.CanUseExpense)
                BuildExpenseList();

            if (user.CanUseTravel)
                BuildTravelList();

            if (hasSupervision)
                BuildApprovalList();

            if (Settings.HasBiometricsCapability)
                BuildOtherList();

            // Adding slides changes the list's Count, on which both computed values depend.
            OnPropertyChanged(nameof(IsLastOnboardingItem));
            OnPropertyChanged(nameof(OnboardingButtonTitle));

            // True only when at least one category added a slide.
            ShowOnboarding = OnboardingList.Any();
        }

        private void BuildOtherList()
        {
            otherList.Add(new OnboardingModel
            {
                Title = Resource.Onboarding_Biometrics_Title,
                Description = Resource.Onboarding_Biometrics_Description,
                Onboarding = Onboardings.Biometrics,
                FileName = biometricImageKey
            });

            // Appends the whole of otherList, so it relies on ResetOnboarding having emptied it; a
            // repeated build without a reset adds the earlier slide again as well.
            OnboardingList.AddRange(otherList, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
        }

        private void BuildExpenseList()
        {
            if (useDetailedScreens)
            {
                BuildDetailedList(OnboardingCategories.Expense);
                return;
            }

            BuildGenericList(OnboardingCategories.Expense);
        }

        private void BuildTravelList()
        {
            if (useDetailedScreens)
            {
                BuildDetailedList(OnboardingCategories.Travel);
                return;
            }

            BuildGenericList(OnboardingCategories.Travel);
        }

        /// <summary>
        /// Approval always uses the generic slides, even when useDetailedScreens is true.
        /// </summary>
        private void BuildApprovalList()
        {
            BuildGenericList(OnboardingCategories.Approval);
        }

        /// <summary>
        /// Produces a single top-level slide per category, whose three steps live in its SubData
        /// rather than in OnboardingList. Approval, or any other category, matches no case and
        /// returns without adding anything.
        /// </summary>
        public void BuildDetailedList(OnboardingCategories category)
        {
            string baseSubKey = null;
            Dictionary<string, string> mainDictionary = new Dictionary<string, string>();
            Dictionary<string, string> subDictionary = new Dictionary<string, string>();
            var taskList = (List<OnboardingModel>)null;

            switch (category)
            {
                case OnboardingCategories.Travel:
                    baseSubKey = detailedTravelSubKey;
                    // The main dictionary holds one entry, the parent title with an empty
                    // description, read back below through FirstOrDefault.
                    mainDictionary.Add(Resource.Onboarding_DetailedTravel_Title, string.Empty);
                    // Dictionary.Add throws ArgumentException if two resource titles are equal, so
                    // each sub-title must be distinct.
                    subDictionary.Add(Resource.Onboarding_SubTravel1_Title, Resource.Onboarding_SubTravel1_Description);
                    subDictionary.Add(Resource.Onboarding_SubTravel2_Title, Resource.Onboarding_SubTravel2_Description);
                    subDictionary.Add(Resource.Onboarding_SubTravel3_Title, Resource.Onboarding_SubTravel3_Description);
                    taskList = travelList;
                    break;

                case OnboardingCategories.Expense:
                    baseSubKey = detailedExpenseSubKey;
                    mainDictionary.Add(Resource.Onboarding_DetailedExpense_Title, string.Empty);
                    subDictionary.Add(Resource.Onboarding_SubExpense1_Title, Resource.Onboarding_SubExpense1_Description);
                    subDictionary.Add(Resource.Onboarding_SubExpense2_Title, Resource.Onboarding_SubExpense2_Description);
                    subDictionary.Add(Resource.Onboarding_SubExpense3_Title, Resource.Onboarding_SubExpense3_Description);
                    taskList = expenseList;
                    break;
            }

            if (baseSubKey == null || taskList == null)
                return;

            taskList.Add(new OnboardingModel
            {
                FileName = baseSubKey,
                Title = mainDictionary.FirstOrDefault().Key,
                Description = mainDictionary.FirstOrDefault().Value,
                Onboarding = Onboardings.Detailed,
                SubData = new List<OnboardingModel>()
            });

            int count = 1;
            // FirstOrDefault is the parent just added only when the list was empty beforehand,
            // which ResetOnboarding ensures. The children then get keys ending in 1, 2 and 3 in
            // enumeration order.
            var item = taskList.FirstOrDefault();
            foreach (var kvp in subDictionary)
            {
                item.SubData.Add(new OnboardingModel
                {
                    Title = kvp.Key,
                    Description = kvp.Value,
                    FileName = $"{baseSubKey}{count}"
                });

                count++;
            }
            // On a fresh build taskList holds just the parent, so the three steps stay nested and
            // count as one slide for position and IsLastOnboardingItem.
            OnboardingList.AddRange(taskList, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
        }

        /// <summary>
        /// Turns each title and description pair into its own top-level slide: three for travel,
        /// one for approval and three for expense, numbered from 1 in the image key.
        /// </summary>
        public void BuildGenericList(OnboardingCategories category)
        {
            string baseKey = null;
            var taskList = (List<OnboardingModel>)null;
            Dictionary<string, string> collection = new Dictionary<string, string>();

            switch (category)
            {
                case OnboardingCategories.Travel:
                    baseKey = genericTravelImageKey;
                    taskList = travelList;
                    collection.Add(Resource.Onboarding_Travel1_Title, Resource.Onboarding_Travel1_Description);
                    collection.Add(Resource.Onboarding_Travel2_Title, Resource.Onboarding_Travel2_Description);
                    collection.Add(Resource.Onboarding_Travel3_Title, Resource.Onboarding_Travel3_Description);
                    break;

                case OnboardingCategories.Approval:
                    baseKey = genericApprovalImageKey;
                    taskList = approvalList;
                    collection.Add(Resource.Onboarding_Approval1_Title, Resource.Onboarding_Approval1_Description);
                    break;

                case OnboardingCategories.Expense:
                    baseKey = genericExpenseImageKey;
                    taskList = expenseList;

                    collection.Add(Resource.Onboarding_Expense1_Title, Resource.Onboarding_Expense1_Description);
                    collection.Add(Resource.Onboarding_Expense2_Title, Resource.Onboarding_Expense2_Description);
                    collection.Add(Resource.Onboarding_Expense3_Title, Resource.Onboarding_Expense3_Description);
                    break;
            }

            if (taskList == null || baseKey == null)
                return;

            var count = 1;
            foreach (var pair in collection)
            {
                taskList.Add(new OnboardingModel
                {
                    Title = pair.Key,
                    Description = pair.Value,
                    Onboarding = Onboardings.Generic,
                    FileName = $"{baseKey}{count}"
                });
                count++;
            }

            OnboardingList.AddRange(taskList, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
        }

        /// <summary>
        /// Clearing first keeps a rebuild from doubling the slides, since the category lists
        /// persist between builds.
        /// </summary>
        public void ResetAndBuild()
        {
            ResetOnboarding();
            BuildOnboarding();
        }

        #endregion

        #region Reset and destruction

        private void ResetOnboarding()
        {
            otherList.Clear();
            expenseList.Clear();
            travelList.Clear();
            approvalList.Clear();

            // Clears the same collection instance rather than replacing it, so views bound to
            // OnboardingList stay attached.
            OnboardingList.Clear();
            // Back to the first slide; the setter notifies only if the position was not already 0.
            OnboardingPosition = 0;
        }

        #endregion

        #region Long Term Collection

        private readonly List<OnboardingModel> otherList = new List<OnboardingModel>();
        private readonly List<OnboardingModel> expenseList = new List<OnboardingModel>();
        private readonly List<OnboardingModel> travelList = new List<OnboardingModel>();
        private readonly List<OnboardingModel> approvalList = new List<OnboardingModel>();
        /// <summary>
        /// Field initializers run before the constructor body, wherever they sit in the class, so
        /// OnboardingList is non-null from construction on.
        /// </summary>
        private ObservableRangeCollection<OnboardingModel> onboardingList = new ObservableRangeCollection<OnboardingModel>();
        #endregion

    }
}
