/*
 * Keeps two expense counters (pending box items and report drafts) for the UI and refreshes them
 * from the REST client. The constructor resolves its services from the container, builds two
 * tab-switching commands and seeds both counters at zero. TryPullRequest checks the user and the
 * connection, then calls GetExpenseCounts, which stores the new totals in fields and pushes them
 * into the existing counter items. The property setters raise PropertyChanged only when a value
 * actually changes, so bindings see IsRefreshingData and IsUpdated toggle around each pull.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.ComponentModel;

namespace GARTEDOR.Mobile.Services
{
    [Preserve]
    public class ExpenseCounterService : IExpenseCounterService, INotifyPropertyChanged
    {

        #region Commands
        /// <summary>
        /// Both commands are created in the constructor before the counter items are built, because
        /// the items copy these references when they are created.
        /// </summary>
        ICommand ExpenseBoxCommand;
        ICommand ExpenseReportCommand;
        #endregion

        #region Services

        INavigationService navigationService;

        IRestClientService client;
        ISettingsService settings;
        #endregion
        
        /// <summary>
        /// Latest totals from the server; they stay at zero until the first successful pull.
        /// </summary>
        int ExpensePendingCount = 0;
        int ExpenseReportsDraftsCount = 0;
        
        bool _IsRefreshingData = false;
        public bool IsRefreshingData
        {
            get { return _IsRefreshingData; }
            set
            {
                // Returning early on an equal value keeps PropertyChanged from firing when nothing
                // changed.
                if (_IsRefreshingData == value)
                    return;

                _IsRefreshingData = value;
                OnPropertyChanged();
            }
        }

        bool _IsUpdated = false;
        public bool IsUpdated
        {
            get { return _IsUpdated; }
            set
            {
                if (_IsUpdated == value)
                    return;

                _IsUpdated = value;
                OnPropertyChanged();
            }
        }


        bool _IsOcrEnabled;
        public bool IsOcrEnabled
        {
            get { return _IsOcrEnabled; }
            set
            {
                if (_IsOcrEnabled == value)
                    return;

                _IsOcrEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set only after a pull whose status was Ok.
        /// </summary>
        DateTime LastSyncTime;

        /// <summary>
        /// Used to seed AvailableExpenseCounters the first time the counters are set up.
        /// </summary>
        List<ExpenseCounterItemModel> ExpenseCounters;
         ObservableRangeCollection<ExpenseCounterItemModel> _AvailableExpenseCounters;
        public ObservableRangeCollection<ExpenseCounterItemModel> AvailableExpenseCounters
        {
            get { return _AvailableExpenseCounters; }
            set
            {
                // Assigning the same collection again raises no notification.
                if (Equals(_AvailableExpenseCounters, value))
                    return;

                _AvailableExpenseCounters = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// NonSerialized keeps subscribed handlers out of any serialization of this object.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// The explicit accessors store subscriptions in the private delegate that
        /// OnPropertyChanged invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name, e.g. "IsUpdated"
        /// when called from that setter.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        public ExpenseCounterService()
        {
            client = App.Container.Resolve<IRestClientService>();
            settings = App.Container.Resolve<ISettingsService>();
            navigationService = App.Container.Resolve<INavigationService>();
            
            IsRefreshingData = false;
            
            // Both commands post to the main thread, set the expense web view state and switch to
            // MyExpensesTab. They differ only in the state they set: ExpenseBox here and Default
            // below.
            ExpenseBoxCommand = new Command(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    App.ChangeExpenseWebViewStateTo(ExpenseWebViewStates.ExpenseBox);
                    await navigationService.SwitchTabTo("MyExpensesTab");
                });
            });
            
            ExpenseReportCommand = new Command(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    App.ChangeExpenseWebViewStateTo(ExpenseWebViewStates.Default);
                    await navigationService.SwitchTabTo("MyExpensesTab");
                });
            });
            
            // Both counts are 0 at this point, so this creates the two items with Count 0.
            SetupUIExpenseCounters(ExpensePendingCount, ExpenseReportsDraftsCount);
        }

        /// <summary>
        /// The first call builds the collection, and later calls change the items in place so bound
        /// views keep the same collection instance. The creation branch reads the fields and the
        /// update branch reads the parameters; every caller here passes those fields, so both
        /// branches agree.
        /// </summary>
        private void SetupUIExpenseCounters(int expensePendingCount, int expenseReportsDraftsCount)
        {
          
            if (AvailableExpenseCounters == null)
            {
                ExpenseCounters = new List<ExpenseCounterItemModel>()
                {
                    new ExpenseCounterItemModel()
                    {
                        Count = ExpensePendingCount,
                        Type = ExpenseCount.Box,
                        ItemCommand = ExpenseBoxCommand,

                    },
                    new ExpenseCounterItemModel()
                    {
                        Count = ExpenseReportsDraftsCount,
                        Type = ExpenseCount.ReportsDraft,
                        ItemCommand = ExpenseReportCommand,

                    },
                };
                AvailableExpenseCounters = new ObservableRangeCollection<ExpenseCounterItemModel>(ExpenseCounters);
            }
           else
            {
                foreach (var item in AvailableExpenseCounters)
                {
                    // Items with any other Type keep their count.
                    switch (item.Type)
                    {
                        case ExpenseCount.Box:
                            item.Count = expensePendingCount;
                            break;
                        case ExpenseCount.ReportsDraft:
                            item.Count = expenseReportsDraftsCount;
                            break;
                       
                    }
                }
            }
        }

        /// <summary>
        /// Only an Ok response updates the fields and the UI. Any other status leaves the previous
        /// counts and is handed back to the caller.
        /// </summary>
        async Task<GARTEDORRestStatus> GetExpenseCounts()
        {
            var expenseCountResponse = await client.GetExpenseCounts();
            if (expenseCountResponse.Status == GARTEDORRestStatus.Ok)
            {
                ExpensePendingCount = expenseCountResponse.Data.ExpensesPending;
                ExpenseReportsDraftsCount = expenseCountResponse.Data.ExpensesReportsDraft;
                SetupUIExpenseCounters(ExpensePendingCount, ExpenseReportsDraftsCount);
            }
            return expenseCountResponse.Status;
        }

        

        public async Task<GARTEDORRestStatus> TryPullRequest()
        {
            // Returns Error without touching any state when a pull is already running, no user is
            // set, or the user cannot use expenses. The IsRefreshingData check is what stops pulls
            // from overlapping.
            if (IsRefreshingData || settings.User == null || !settings.User.CanUseExpense)
                return GARTEDORRestStatus.Error;

            // Returns before any flag changes, so IsUpdated keeps its previous value.
            if (!client.IsConnected)
                return GARTEDORRestStatus.NoConnection;


            bool errorOccured = false;
            try
            {
                IsUpdated = false;
                IsRefreshingData = true;
                // The OCR flag is copied from user settings on every pull that gets past the
                // guards.
                IsOcrEnabled = settings.UserSettings.IsOcrEnabled;
                GARTEDORRestStatus status = await GetExpenseCounts();
                // A non-Ok status is turned into an exception so it goes through the same logging
                // path; for example, NoConnection from the client reaches the caller as Error.
                if (status != GARTEDORRestStatus.Ok)
                    throw new Exception(status.ToString());
                

                LastSyncTime = DateTime.Now;
            }
            catch (Exception e)
            {
                App.LogNativeError(nameof(ExpenseCounterService) + "." + nameof(TryPullRequest), e);
                errorOccured = true;
            }
            finally
            {
                // Runs on success and on failure, so IsUpdated ends true and IsRefreshingData ends
                // false even after an error, which lets the next pull proceed.
                IsUpdated = true;
                IsRefreshingData = false;
            }

            return errorOccured ? GARTEDORRestStatus.Error : GARTEDORRestStatus.Ok;
        }
    }
}
