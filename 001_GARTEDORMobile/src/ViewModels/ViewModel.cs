/*
 * Base for the app's view models. It holds the six shared services, the busy, visibility, demo and
 * title state that views bind to, and the navigation and alert commands built in the constructor.
 * A PropertyChanged handler rebuilds BackCommand and BackToRooTCommand whenever ShowModalBack
 * changes, so the same bindings pop modals or regular pages. A subclass that assigns its own
 * BackCommand must do so after changing ShowModalBack, or it is overwritten. OnAppearing and
 * OnDisappearing record statistics and track visibility, and OnStart runs on the first appearance
 * only.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public abstract class ViewModel : AbstractNpcObject, IViewModel, IDisposable
    {
        /// <summary>
        /// A shared, already-completed task for members that must return a Task without doing any
        /// work.
        /// </summary>
        public static readonly Task TaskCompleted = Task.FromResult(0);

        string _tabName;

        /// <summary>
        /// Like every property here, the setter returns early on an equal value (ordinal comparison
        /// for strings), so PropertyChanged is raised only on a real change.
        /// </summary>
        public string TabName
        {
            get => _tabName;
            set
            {
                if (String.Equals(_tabName, value, StringComparison.Ordinal))
                    return;
                _tabName = value;
                OnPropertyChanged();
            }
        }

        public virtual ICommand DefaultCommand => null;

        ICommand _notImplementedCommand;

        public ICommand NotImplementedCommand
        {
            get => _notImplementedCommand;
            set
            {
                if (Equals(_notImplementedCommand, value))
                    return;
                _notImplementedCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand _backCommand;

        public ICommand BackCommand
        {
            get => _backCommand;
            set
            {
                if (Equals(_backCommand, value))
                    return;
                _backCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand _backToRooTCommand;

        public ICommand BackToRooTCommand
        {
            get => _backToRooTCommand;
            set
            {
                if (Equals(_backToRooTCommand, value))
                    return;
                _backToRooTCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand _closeListCommand;

        //Used to close page on a modal view
        public ICommand CloseListCommand
        {
            get => _closeListCommand;
            set
            {
                if (Equals(_closeListCommand, value))
                    return;
                _closeListCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand _noConnectionStopperCommand;

        public ICommand NoConnectionStopperCommand
        {
            get => _noConnectionStopperCommand;
            set
            {
                if (Equals(_noConnectionStopperCommand, value))
                    return;
                _noConnectionStopperCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand _setDemoModeCommand;

        public ICommand SetDemoModeCommand
        {
            get => _setDemoModeCommand;
            set
            {
                if (Equals(_setDemoModeCommand, value))
                    return;
                _setDemoModeCommand = value;
                OnPropertyChanged();
            }
        }

        bool _isVisible;

        /// <summary>
        /// Only OnAppearing and OnDisappearing change this, through the private setter.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            private set
            {
                if (_isVisible == value)
                    return;
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        bool _showBack;

        public bool ShowBack
        {
            get => _showBack;
            set
            {
                if (_showBack == value)
                    return;
                _showBack = value;
                OnPropertyChanged();
            }
        }

        bool _showModalBack;

        /// <summary>
        /// Changing this triggers the constructor's PropertyChanged handler, which swaps both back
        /// commands between modal and regular navigation.
        /// </summary>
        public bool ShowModalBack
        {
            get => _showModalBack;
            set
            {
                if (_showModalBack == value)
                    return;
                _showModalBack = value;
                OnPropertyChanged();
            }
        }

        IBrandingService _branding;

        public IBrandingService Branding
        {
            get => _branding;
            set
            {
                if (Equals(_branding, value))
                    return;
                _branding = value;
                OnPropertyChanged();
            }
        }

        INavigationService _navigation;

        public INavigationService Navigation
        {
            get => _navigation;
            set
            {
                if (Equals(_navigation, value))
                    return;
                _navigation = value;
                OnPropertyChanged();
            }
        }

        ISettingsService _settings;

        public ISettingsService Settings
        {
            get => _settings;
            set
            {
                if (Equals(_settings, value))
                    return;
                _settings = value;
                OnPropertyChanged();
            }
        }

        IRestClientService _client;

        public IRestClientService Client
        {
            get => _client;
            set
            {
                if (Equals(_client, value))
                    return;
                _client = value;
                OnPropertyChanged();
            }
        }

        IDialogService _dialogs;

        public IDialogService Dialogs
        {
            get => _dialogs;
            set
            {
                if (Equals(_dialogs, value))
                    return;
                _dialogs = value;
                OnPropertyChanged();
            }
        }

        IStatisticsService _stats;

        public IStatisticsService Stats
        {
            get => _stats;
            set
            {
                if (Equals(_stats, value))
                    return;
                _stats = value;
                OnPropertyChanged();
            }
        }

        bool _isBusy;

        /// <summary>
        /// While true, the back and back-to-root commands and their modal-aware replacements ignore
        /// presses, and OnBackButtonPressed reports the press as handled; OnAppearing resets it to
        /// false.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        string _isBusyMessage;

        public string IsBusyMessage
        {
            get { return _isBusyMessage; }
            set
            {
                if (String.Equals(_isBusyMessage, value, StringComparison.Ordinal)) return;
                _isBusyMessage = value;
                OnPropertyChanged();
            }
        }

        bool _isDemoMode;

        public bool IsDemoMode
        {
            get { return _isDemoMode; }
            set
            {
                if (_isDemoMode == value) return;
                _isDemoMode = value;
                OnPropertyChanged();
            }
        }


        bool _isMultipleInstance;

        public bool IsMultipleInstance
        {
            get { return _isMultipleInstance; }
            set
            {
                if (_isMultipleInstance == value) return;
                _isMultipleInstance = value;
                OnPropertyChanged();
            }
        }

        string _viewTitle;

        public string ViewTitle
        {
            get { return _viewTitle; }
            set
            {
                if (String.Equals(_viewTitle, value, StringComparison.Ordinal)) return;
                _viewTitle = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set by OnAppearing after the first OnStart call, keeping OnStart to a single run per
        /// instance.
        /// </summary>
        protected bool started;
        public object syncLock = new object();

        /// <summary>
        /// The commands built here read Navigation, Dialogs and IsBusy when they execute, not when
        /// they are created, so replacing a service later changes what the existing commands use.
        /// </summary>
        public ViewModel(IBrandingService brandingService, INavigationService navigationService,
            ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService,
            IStatisticsService statisticsService)
        {
            Branding = brandingService;
            Navigation = navigationService;
            Settings = settingsService;
            Client = restClientService;
            Dialogs = dialogService;
            Stats = statisticsService;

            // Pops the modal without animation and, unlike the back commands, ignores IsBusy.
            CloseListCommand = new Command(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PopModalAsync(false);
                    });
                }
            );

            // Default back behavior for non-modal pages; replaced whenever ShowModalBack changes.
            BackCommand = new Command(() =>
            {
                if (IsBusy)
                    return;

                Device.BeginInvokeOnMainThread(() =>
                {
                    Navigation.GoBackAsync(true);
                });
            });

            BackToRooTCommand = new Command(() =>
            {
                if (IsBusy)
                    return;
                // On Android the pop to root runs through Task.Run; on other platforms it is
                // dispatched to the main thread.
                if (Device.OS == TargetPlatform.Android)
                    Task.Run(() => { return Navigation.PopToRootAsync(false); });
                else
                    Device.BeginInvokeOnMainThread(() => { Navigation.PopToRootAsync(false); });
            });

            NotImplementedCommand = new Command(() =>
            {
                Dialogs.Alert(new GARTEDOR.Mobile.Dialogs.AlertConfig
                    {
                        Message = "Module not implemented",
                        Title = "Coming soon"
                    }
                );
            });

            // Shows a fixed no-connection alert; it does not check connectivity itself.
            NoConnectionStopperCommand = new Command(() =>
            {
                Dialogs.Alert(new GARTEDOR.Mobile.Dialogs.AlertConfig
                    {
                        Message = "Please Try again later",
                        Title = "No active internet connection"
                    }
                );
            });

            SetDemoModeCommand = new Command(() =>
            {
                // Each execution flips demo mode.
                IsDemoMode = !IsDemoMode;
            });

            // Runs after every property change but acts only on ShowModalBack. Both commands are
            // replaced with new Command instances, and their setters raise PropertyChanged again
            // so bindings pick up the replacements.
            PropertyChanged += (sender, e) =>
            {
                //When needed change the back command to pop the modal model when modal mode is getting turned on or off
                if (e.PropertyName == nameof(ShowModalBack))
                {
                    // Modal mode pops the current modal with animation; otherwise the command goes
                    // back through the navigation service, matching the constructor default.
                    BackCommand = ShowModalBack ? new Command(() =>
                    {
                        if (IsBusy)
                            return;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigation.PopModalAsync(true);
                        });
                    }) : new Command(() =>
                    {
                        if (IsBusy)
                            return;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigation.GoBackAsync(true);
                        });
                    });

                    //When needed change the Back-To-Root command to pop the modal model when modal mode is getting turned on or off

                    BackToRooTCommand = ShowModalBack ? new Command(() =>
                    {
                        if (IsBusy)
                            return;
                        // In modal mode the pop to root goes through PopModalToRootAsync, with the
                        // same Android and main-thread split as the non-modal branch below.
                        if (Device.OS == TargetPlatform.Android)
                            Task.Run(() => { return Navigation.PopModalToRootAsync(); });
                        else
                            Device.BeginInvokeOnMainThread(() => { Navigation.PopModalToRootAsync(); });
                    }) : new Command(() =>
                    {
                        if (IsBusy)
                            return;

                        if (Device.OS == TargetPlatform.Android)
                            Task.Run(() => { return Navigation.PopToRootAsync(false); });
                        else
                            Device.BeginInvokeOnMainThread(() => { Navigation.PopToRootAsync(false); });
                    });
                }
            };
        }

        /// <summary>
        /// Hook for subclasses to take initial arguments; the base does nothing.
        /// </summary>
        public virtual void Init(object args)
        {
        }

        //Called only once after the PageModel is initialized
        protected virtual void OnStart()
        {
        }

        /// <summary>
        /// Records the appearance under the concrete type name, marks the view visible and clears
        /// IsBusy, so a busy state left from earlier never blocks the page when it shows again;
        /// OnStart runs only on the first appearance.
        /// </summary>
        public virtual void OnAppearing()
        {
            Stats.RecordAppearing(GetType().Name);
            IsVisible = true;
            IsBusy = false;
            if (!started)
            {
                OnStart();
                started = true;
            }
        }

        public virtual void OnDisappearing()
        {
            Stats.RecordDisappearing(GetType().Name);
            IsVisible = false;
        }

        /// <summary>
        /// Invokes the callback and returns IsBusy, so the press is reported as handled only while
        /// busy; the capture view model overrides this.
        /// </summary>
        public virtual bool OnBackButtonPressed(Action callback)
        {
            callback?.Invoke();
            return IsBusy;
        }

        /// <summary>
        /// Empty hooks for subclasses to attach and detach app-wide events.
        /// </summary>
        public virtual void SubscribeToAppEvents()
        {
        }

        public virtual void UnsubscribeFromAppEvents()
        {
        }

        /// <summary>
        /// The base holds nothing to release; subclasses override this to clean up.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
