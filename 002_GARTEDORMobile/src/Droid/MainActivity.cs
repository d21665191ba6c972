using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Java.IO;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models.Args;
using GARTEDOR.Mobile.Services;
using ZXing.Net.Mobile.Android;
using Net.Yslibrary.Android.Keyboardvisibilityevent;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Resources;
using Autofac;
using AndroidX.Core.App;
using Plugin.Badge;

namespace GARTEDOR.Mobile.Droid
{
    [Activity(Label = "MyGARTEDOR", Theme = "@style/MainTheme", Icon = "@drawable/logo_g", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView},
              DataScheme = "com.mykds",
              Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable })]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
                  AutoVerify = true,
                  DataSchemes = new[] { "http", "https" },
                  DataHosts = new[] { "host1.example", "*.host2.example", "host3.example", "host4.example", "host5.example", "host6.example", "host7.example", "host8.example" },
                  Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable })]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity, IKeyboardVisibilityEventListener
    {
        static IStatisticsService statisticsService = App.Container.Resolve<IStatisticsService>();
        IUnregistrar unregistrar;
        bool showPendingApplinkUnsupportedToast;

        static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            statisticsService.RecordException("Android Unhandled Exception", (Exception)e.ExceptionObject, false);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

            CookieManager cookieManager = CookieManager.Instance;
            cookieManager.SetAcceptCookie(true);

            // This setting allows inspection of internal web elements in Chrome when the build
            // type is debug. Do NOT set to debuggable if in a staging or production build.
#if DEBUG
            WebView.SetWebContentsDebuggingEnabled(true);
#endif

            InitRenderers(savedInstanceState);

            HandleApplink(Intent);


            var rootPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            var trustPath = $"{rootPath}/.config/.mono/certs/Trust";
            var caPath = $"{rootPath}/.config/.mono/certs/CA";

            if (!Directory.Exists(trustPath))
            {
                System.IO.Directory.CreateDirectory(trustPath);
            }

            if (!Directory.Exists(caPath))
            {
                Directory.CreateDirectory(caPath);
            }

            App.Init();

            unregistrar = KeyboardVisibilityEvent.RegisterEventListener(this, this);

            LoadApplication(new App());

            ShowPendingUnsupportedApplinToast();
        }

        void SetAppConfigKeys()
        {
            if ((int)Build.VERSION.SdkInt < 21)
            {
                return;
            }

            var restrictionsManager = (RestrictionsManager)GetSystemService(RestrictionsService);
            var restrictions = restrictionsManager?.ApplicationRestrictions;
            if (restrictions == null || restrictions.IsEmpty)
            {
                return;
            }

            if (restrictions.ContainsKey("Neo_AccessUrl"))
            {
                App.AppConfigSSOUrl = restrictions.GetString("Neo_AccessUrl");
            }

            if (restrictions.ContainsKey("Neo_ClientId"))
            {
                App.AppConfigSSOClientId = restrictions.GetString("Neo_ClientId");
            }

            if (restrictions.ContainsKey("Neo_NameId"))
            {
                App.AppConfigOptionalNameId = restrictions.GetString("Neo_NameId");
            }

            if (restrictions.ContainsKey("Neo_AdvisedIdp"))
            {
                App.AppConfigOptionalAdvisedIDP = restrictions.GetString("Neo_AdvisedIdp");
            }
        }


        private void InitRenderers(Bundle bundle)
        {
            global::Xamarin.Forms.Forms.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            Rg.Plugins.Popup.Popup.Init(this);
            NControl.Droid.NControlViewRenderer.Init();
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            SVG.Forms.Plugin.Droid.SvgImageRenderer.Init();
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            CarouselView.FormsPlugin.Droid.CarouselViewRenderer.Init();
            Services.Amplitude.Register(this);
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            RequestedOrientation = ScreenOrientation.UserPortrait;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            global::Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnDestroy()
        {
            unregistrar?.Unregister();

            base.OnDestroy();
        }

        public void OnVisibilityChanged(bool p0)
        {
            //if sent as p0=TRUE(visible)  the keyboard will become visible, causing the tabbar to hide so it cannot be tapped
            //if sent as p0=FALSE(hidden)  the keyboard will become hidden, causing the tabbar to see so it can be tapped by user
            Xamarin.Forms.MessagingCenter.Send(this, p0 ? "MSG_HIDE_TABBEDBAR" : "MSG_SHOW_TABBEDBAR");
        }

        private void HandleApplink(Android.Content.Intent intent)
        {

            if (intent == null || intent.Data == null)
            {
                return;
            }

            var nativeData = intent.Data;

            if (string.IsNullOrEmpty(nativeData.Scheme))
            {
                return;
            }

            switch (nativeData.Scheme)
            {
                case "com.mykds":
                    HandleSSOActivationScheme(nativeData);
                    break;
                case "http":
                case "https":
                    HandleWebScheme(nativeData);
                    break;
            }
        }

        private void HandleWebScheme(global::Android.Net.Uri uri)
        {
            if (GARTEDOR.Mobile.Core.Applinks.IsLinkSupported(uri.Query))
            {
                return;
            }

            DisplayUnsupportedToast();
        }       

        private void DisplayUnsupportedToast()
        {
            try
            {
                new DialogService()?
                    .Alert(
                        new AlertConfig()?
                        .SetMessage(GARTEDOR.Mobile.Resources.Resource.AndroidUnsupported_Applink_Message));
            }
            catch (Exception)
            {
                //it is possible Alert could throw exception if the app is in between activities during the execution
                //if that happens, simply mark the message as pending so it can be shown again once the app is loaded
                showPendingApplinkUnsupportedToast = true;
            }
        }

        private void ShowPendingUnsupportedApplinToast()
        {
            if (!showPendingApplinkUnsupportedToast)
            {
                return;
            }

            showPendingApplinkUnsupportedToast = false;
            DisplayUnsupportedToast();
        }

        private void HandleSSOActivationScheme(global::Android.Net.Uri nativeData)
        {
            if (nativeData.Authority != "activateMobile")
            {
                return;
            }

            var ssoTokenArg = new SSOTokenArg();
            var query = nativeData.Query;
            if (!string.IsNullOrEmpty(query))
            {
                var keyValues = HttpUtilityExtension.ParseQueryString(query);
                if (keyValues.ContainsKey("token"))
                {
                    ssoTokenArg.SSOToken = keyValues["token"];
                }
                else if (keyValues.ContainsKey("error"))
                {
                    ssoTokenArg.SSOErrorMessage = keyValues["error"];
                }
            }

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Xamarin.Forms.MessagingCenter.Send(ssoTokenArg, "MSG_APP_SET_SSOTOKEN");
            });
        }

        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            HandleApplink(intent);
        }

        protected override void OnResume()
        {
            ResetIconBadgeClearNotifications();

            base.OnResume();
            SetAppConfigKeys();
        }

        private void ResetIconBadgeClearNotifications()
        {
            GARTEDOR.Mobile.Services.NotificationService.badgeNumber = 0;
            Plugin.Badge.CrossBadge.Current.ClearBadge();

            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(this);
            notificationManager.CancelAll();
        }      
    }
}
