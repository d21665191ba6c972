/*
 * Xamarin.Forms application that builds the Autofac container and keeps static session state: SSO
 * settings, expense and supervision portal states, biometric prompt text and the sleep reason. The
 * static Init must run before the constructor, because the constructor and every static service
 * accessor resolve from Container. The constructor loads resources, starts settings, applies
 * branding and lets AppLogicViewModel choose the first page. OnSleep may sign out a PIN user;
 * OnResume then asks AppLogicViewModel for the main page again, and both broadcast a
 * MessagingCenter message.
 */
using System;
using System.Reflection;
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.ViewModels;
using Xamarin.Forms;

namespace GARTEDOR.Mobile
{
    public partial class App : Application
    {
        /// <summary>
        /// Null until Init runs; the accessors below resolve through it, so reading them earlier
        /// fails.
        /// </summary>
        public static IContainer Container { get; private set; }

        /// <summary>
        /// Resolved on each read; the registration is single-instance, so the same platform logger
        /// comes back every time.
        /// </summary>
        public static ILogger Logger => Container.Resolve<ILogger>();

        public static IEncryptionService Encryption => Container.Resolve<IEncryptionService>();

        /// <summary>
        /// Set true by OnSleep and false by OnResume.
        /// </summary>
        public static bool IsSuspended { get; private set; }

        public static bool IsPhone => Device.Idiom == TargetIdiom.Phone;

        /// <summary>
        /// Set by BiometricsService before it shows the prompt.
        /// </summary>
        public static string BiometricReason { get; set; }

        /// <summary>
        /// Static text with no default; null until something assigns it.
        /// </summary>
        public static string BiometricAteemptFailedMessage { get; set; }

        /// <summary>
        /// Biometric marks the next sleep as caused by the biometric prompt, which keeps the session.
        /// </summary>
        public static AppSleepReasons SleepReason { get; set; }

        /// <summary>
        /// Changed only through ChangeExpenseWebViewStateTo, which also sets
        /// HasExpenseWebViewStateChanged.
        /// </summary>
        public static ExpenseWebViewStates ExpenseWebViewState { get; private set; }

        /// <summary>
        /// True when the expense portal has a new page to open.
        /// </summary>
        public static bool HasExpenseWebViewStateChanged { get; private set; }

        /// <summary>
        /// Unlike the expense state, this one is publicly settable and has no change flag.
        /// </summary>
        public static SupervisionWebViewStates SupervisionWebViewState { get; set; }

        // Single sign-on settings from the company's device management (or the SSO form).
        public static string AppConfigSSOUrl { get; set; }
        public static string AppConfigSSOClientId { get; set; }
        public static string AppConfigOptionalNameId { get; set; }
        public static string AppConfigOptionalAdvisedIDP { get; set; }

        /// <summary>
        /// Only the URL and the client id must be non-empty; the two optional values are not
        /// checked.
        /// </summary>
        public static bool IsAppConfigValid => !string.IsNullOrEmpty(AppConfigSSOUrl) && !string.IsNullOrEmpty(AppConfigSSOClientId);

        /// <summary>
        /// Static, so the verifier lives only for the process; this class does not persist it.
        /// </summary>
        public static string PKCEVerifier { get; set; }

        public static string SSOToken { get; set; }

        /// <summary>
        /// Kept here because MessagingCenter holds its subscribers weakly.
        /// </summary>
        readonly AppLogicViewModel appLogic;

        /// <summary>
        /// Set by OnSleep only when it signs the user out; OnResume reads and clears it.
        /// </summary>
        bool lockedOnSleep;

        /// <summary>
        /// Resolves from Container, so App.Init must already have run.
        /// </summary>
        public App()
        {
            // Must come first, as it loads the XAML Resources that
            // ExtendedResourceDictionary.Setup works on.
            InitializeComponent();
            ExtendedResourceDictionary.Setup(Resources);
            Container.Resolve<ISettingsService>().Start();
            Container.Resolve<IBrandingService>().LoadBranding();
            appLogic = Container.Resolve<AppLogicViewModel>();
            appLogic.ResolveMainPage();
        }

        /// <summary>
        /// Builds the container; platform services come from the DependencyService, so
        /// Forms.Init must have run before they are first resolved.
        /// </summary>
        public static void Init()
        {
            var builder = new ContainerBuilder();

            // Each platform interface is fetched from DependencyService on its first resolve and
            // then reused.
            RegisterPlatformService<ISettings>(builder);
            RegisterPlatformService<IDialogService>(builder);
            RegisterPlatformService<IDeviceInfo>(builder);
            RegisterPlatformService<ICalendarService>(builder);
            RegisterPlatformService<IMediaPickerService>(builder);
            RegisterPlatformService<IFileSystem>(builder);
            RegisterPlatformService<ILogger>(builder);
            RegisterPlatformService<ICrashlyticsService>(builder);
            RegisterPlatformService<IKDSHttpClient>(builder);
            RegisterPlatformService<IBrowserService>(builder);
            RegisterPlatformService<IFirebaseService>(builder);
            RegisterPlatformService<IAmplitude>(builder);
            RegisterPlatformService<IParserService>(builder);

            // One SettingsService instance serves both as itself and as ISettingsService; OnSleep
            // resolves the concrete type to reach ResetOnSuspend and the other settings.
            builder.RegisterType<SettingsService>().AsSelf().As<ISettingsService>().SingleInstance();
            builder.RegisterType<EncryptionService>().As<IEncryptionService>().SingleInstance();
            builder.RegisterType<DBConnectionFactory>().As<IDBConnectionFactory>().SingleInstance();
            builder.RegisterType<DataRepository>().As<IDataRepository>().SingleInstance();
            builder.RegisterType<BiometricsService>().As<IBiometricsService>().SingleInstance();
            builder.RegisterType<AnalyticsService>().As<IAnalyticsService>().SingleInstance();
            builder.RegisterType<AppVersionService>().As<IAppVersionService>().SingleInstance();
            builder.RegisterType<StatisticsService>().As<IStatisticsService>().SingleInstance();
            builder.RegisterType<DataSyncService>().As<IDataSyncService>().SingleInstance();
            builder.RegisterType<CookieStorageService>().As<ICookieStorageService>().SingleInstance();
            builder.RegisterType<RestClientProdService>().As<IRestClientProdService>().SingleInstance();
            builder.RegisterType<RestClientDemoService>().As<IRestClientDemoService>().SingleInstance();
            builder.RegisterType<RestClientService>().As<IRestClientService>().SingleInstance();
            builder.RegisterType<BrandingService>().As<IBrandingService>().SingleInstance();
            builder.RegisterType<MediaService>().As<IMediaService>().SingleInstance();
            builder.RegisterType<TripSyncService>().As<ITripSyncService>().SingleInstance();
            builder.RegisterType<SupervisorSyncService>().As<ISupervisorSyncService>().SingleInstance();
            builder.RegisterType<ExpenseCounterService>().As<IExpenseCounterService>().SingleInstance();
            builder.RegisterType<CalendarSyncService>().As<ICalendarSyncService>().SingleInstance();
            builder.RegisterType<NotificationsTokenHandler>().As<INotificationsTokenHandler>().SingleInstance();
            builder.RegisterType<NavigationService>().As<INavigationService>().SingleInstance();
            builder.RegisterType<AutofacPageLocator>().As<IPageLocator>().SingleInstance();

            // Every view model and page, a new instance for each request.
            var assembly = typeof(App).GetTypeInfo().Assembly;
            // Autofac's scan keeps only concrete classes, so the IViewModel interface and abstract
            // bases are not registered.
            builder.RegisterAssemblyTypes(assembly).Where(t => typeof(IViewModel).IsAssignableFrom(t));
            // IsSubclassOf excludes Page itself; each page type is registered as itself.
            builder.RegisterAssemblyTypes(assembly).Where(t => t.IsSubclassOf(typeof(Page)));

            // A second Init would replace Container and every singleton it held.
            Container = builder.Build();
        }

        static void RegisterPlatformService<T>(ContainerBuilder builder) where T : class
        {
            // DependencyService.Get runs inside the delegate, on the first Resolve of T;
            // SingleInstance keeps that result for later resolves.
            builder.Register(c => DependencyService.Get<T>()).As<T>().SingleInstance();
        }

        /// <summary>
        /// Lets platform code log through the shared logger with a tag and the exception.
        /// </summary>
        public static void LogNativeError(string tag, Exception ex)
        {
            Logger.Error(tag, ex);
        }

        /// <summary>
        /// Starts the background work of a signed-in session.
        /// </summary>
        public static void StartServices()
        {
            // Only the data sync service is started here.
            Container.Resolve<IDataSyncService>().Start();
        }

        /// <summary>
        /// isReset puts the state back without asking the expense portal to reload.
        /// </summary>
        public static void ChangeExpenseWebViewStateTo(ExpenseWebViewStates state, bool isReset = false)
        {
            ExpenseWebViewState = state;
            // Example: state CreateReport with no isReset sets the flag true; Default with isReset
            // true leaves it false.
            HasExpenseWebViewStateChanged = !isReset;
        }

        protected override void OnSleep()
        {
            IsSuspended = true;
            // The concrete type resolves to the same singleton as ISettingsService.
            var settings = Container.Resolve<SettingsService>();
            // A sleep caused by the biometric prompt keeps the session; any other signs out a user
            // of a completed PIN activation, so the login page is shown on resume.
            var biometricPrompt = SleepReason == AppSleepReasons.Biometric;
            // Cleared on every sleep, so a Biometric reason covers only the one sleep after it is
            // set.
            SleepReason = AppSleepReasons.None;
            // Example: a PIN user (UsesSSO false, ActivationState Completed, ResetOnSuspend true)
            // who leaves the app normally is signed out; the same user sleeping for the biometric
            // prompt, or any SSO user, keeps the session.
            if (!biometricPrompt && settings.ResetOnSuspend && settings.IsAuthenticated && !settings.UsesSSO
                && settings.ActivationState == ActivationState.Completed)
            {
                settings.IsAuthenticated = false;
                lockedOnSleep = true;
            }
            // Sent after the sign-out decision, so subscribers already see the updated
            // IsAuthenticated.
            MessagingCenter.Send(this, "MSG_APP_SUSPENDING");
        }

        protected override void OnResume()
        {
            IsSuspended = false;
            // Subscribers hear of the resume before the main page is resolved again.
            MessagingCenter.Send(this, "MSG_APP_RESUMING");
            if (lockedOnSleep)
            {
                // Cleared first, so a later resume without a new sign-out does not resolve the
                // page again.
                lockedOnSleep = false;
                appLogic.ResolveMainPage();
            }
        }
    }
}
