/*
 * Fills a Xamarin.Forms ResourceDictionary with shared styles, SVG resource paths, colours and
 * screen-derived sizes, each stored under a key declared as a constant here. Setup reads device
 * info once from the Autofac container, so App.Container must be built with ISettingsService
 * registered before it is called. The screen width then picks between two sizes for the PIN
 * controls. Entries are added with Add, so calling Setup twice on one dictionary, or on one that
 * already holds any of these keys, throws. Two styles inherit from others through BaseResourceKey,
 * so their base keys must stay resolvable wherever the derived styles are used.
 */
using Xamarin.Forms;
using GARTEDOR.Mobile.Views.Controls;
using SVG.Forms.Plugin.Abstractions;
using Refractored.XamForms.PullToRefresh;
using System;
using System.Reflection;
using GARTEDOR.Mobile.Views.Controls.ContentViews;
using SkiaSharp;
using GARTEDOR.Mobile.Services;
using Autofac;

namespace GARTEDOR.Mobile.Resources
{
    /// <summary>
    /// Each key's string value matches its identifier, so code using the constant and markup using
    /// the literal text reach the same entry.
    /// </summary>
    public static class ExtendedResourceDictionary
    {
        public const string SvgImageStyle = "SvgImageStyle";
        public const string NavigationBarSvgImageStyle = "NavigationBarSvgImageStyle";

        // Screen Size
        public const string ScreenWidth = "ScreenWidth";
        /// <summary>
        /// ScreenWidth and ScreenHeight hold the raw device values, while HomePageActionBarHeight
        /// holds a GridLength derived from the height in Setup.
        /// </summary>
        public const string ScreenHeight = "ScreenHeight";
        public const string HomePageActionBarHeight = "HomePageActionBarHeight";


        public const string PullToRefreshBackgroundColor = "PullToRefreshBackgroundColor";
        public const string CustomImageContainerStyle = "CustomImageContainerStyle";
        public const string GrayLoadingBackgroundColor = "GrayLoadingBackgroundColor";

        public const string OnboardingBiometric = "OnboardingBiometric";
        public const string GenericOnboardingExpense1 = "GenericOnboardingExpense1";
        public const string GenericOnboardingExpense2 = "GenericOnboardingExpense2";
        public const string GenericOnboardingExpense3 = "GenericOnboardingExpense3";

        public const string DetailedOnboardingExpense1 = "DetailedOnboardingExpense1";
        public const string DetailedOnboardingExpense2 = "DetailedOnboardingExpense2";
        public const string DetailedOnboardingExpense3 = "DetailedOnboardingExpense3";

        public const string DetailedOnboardingTravel1 = "DetailedOnboardingTravel1";
        public const string DetailedOnboardingTravel2 = "DetailedOnboardingTravel2";
        public const string DetailedOnboardingTravel3 = "DetailedOnboardingTravel3";

        public const string GenericOnboardingApproval1 = "GenericOnboardingApproval1";

        public const string GenericOnboardingTravel1 = "GenericOnboardingTravel1";
        public const string GenericOnboardingTravel2 = "GenericOnboardingTravel2";
        public const string GenericOnboardingTravel3 = "GenericOnboardingTravel3";

        public const string QuickActionSearchSvgPath = "QuickActionSearchSvgPath";
        public const string QuickActionNewExpenseSvgPath = "QuickActionNewExpenseSvgPath";
        public const string QuickActioNewReportSvgPath = "QuickActioNewReportSvgPath";
        public const string QuickActioCameraSvgPath = "QuickActioCameraSvgPath";

        public const string ScanReceiptSvgPath = "ScanReceiptSvgPath";

        // NumberPad
        public const string PinLabelStyle = "PinLabelStyle";
        public const string PinPadStyle = "PinPadStyle";
        /// <summary>
        /// PinPadStyleiOS extends PinPadStyle and adds only a height, so the two keys must be
        /// registered in this order.
        /// </summary>
        public const string PinPadStyleiOS = "PinPadStyleiOS";

        public static void Setup(ResourceDictionary resourceDictionary)
        {
            // Resolved once, so the sizes below reflect the screen at Setup time and do not change
            // if the reported dimensions change later.
            var deviceInfo = App.Container.Resolve<ISettingsService>().DeviceInfo;

            // Threshold for the two-size choices: a width above 320 gets the larger values (for
            // example 375 gives 52, 64 and 40), while exactly 320 or less gets 47, 55 and 35.
            double isTable = 320;

            // SvgAssemblyProperty tells the SVG control which assembly to search for the SVG
            // resource names it is given, and here that is the assembly containing App.
            resourceDictionary.Add(SvgImageStyle, new Style(typeof(CrossSvgImage))
            {
                Setters = {
                    new Setter { Property = SvgImage.SvgAssemblyProperty, Value = typeof(App).GetTypeInfo().Assembly }
                }
            });

            // Inherits the assembly setter through BaseResourceKey and adds a fixed 26 by 26 size,
            // centred on both axes.
            resourceDictionary.Add(NavigationBarSvgImageStyle, new Style(typeof(CrossSvgImage))
            {
                BaseResourceKey = SvgImageStyle,
                Setters = {
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 26 },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 26 },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand }
                }
            });

            // Added without a key, so it becomes the implicit style for PullToRefreshContainer.
            // Its background colour is written separately from the PullToRefreshBackgroundColor
            // entry below, so changing one does not change the other.
            resourceDictionary.Add(new Style(typeof(PullToRefreshContainer))
            {
                Setters = {
                    new Setter { Property = PullToRefreshLayout.RefreshBackgroundColorProperty, Value = Color.FromHex("#3C4B55") },
                    new Setter { Property = PullToRefreshLayout.RefreshColorProperty, Value = Color.White },
                    new Setter { Property = PullToRefreshLayout.IsPullToRefreshEnabledProperty, Value = true }
                }
            });

            // Device.Idiom is read once here: tablets get the _Tablet image and every other idiom
            // gets the standard one.
            resourceDictionary.Add(CustomImageContainerStyle, new Style(typeof(CustomImageContainer))
            {
                Setters = {
                    new Setter {Property = CustomImageContainer.SourceProperty, Value = Device.Idiom != TargetIdiom.Tablet ? "GARTEDOR.Mobile.Views.Images.gartedorTheme.jpg" : "GARTEDOR.Mobile.Views.Images.gartedorTheme_Tablet.jpg"},
                    new Setter { Property = CustomImageContainer.BlendProperty, Value = SKBlendMode.HardLight }
                }
            });

            
            // These entries are plain strings holding resource paths, not ImageSource objects, so
            // whatever reads them must load the resource itself.
            resourceDictionary.Add(OnboardingBiometric, "GARTEDOR.Mobile.Views.Images.Onboarding.Onboarding_Biometric.svg");
            resourceDictionary.Add(GenericOnboardingExpense1, "GARTEDOR.Mobile.Views.Images.Onboarding.Generic_Onboarding_Expense1.svg");
            resourceDictionary.Add(GenericOnboardingExpense2, "GARTEDOR.Mobile.Views.Images.Onboarding.Generic_Onboarding_Expense2.svg");
            resourceDictionary.Add(GenericOnboardingExpense3, "GARTEDOR.Mobile.Views.Images.Onboarding.Generic_Onboarding_Expense3.svg");

            resourceDictionary.Add(GenericOnboardingTravel1, "GARTEDOR.Mobile.Views.Images.Onboarding.Generic_Onboarding_Travel1.svg");
            resourceDictionary.Add(GenericOnboardingTravel2, "GARTEDOR.Mobile.Views.Images.Onboarding.Generic_Onboarding_Travel2.svg");
            resourceDictionary.Add(GenericOnboardingTravel3, "GARTEDOR.Mobile.Views.Images.Onboarding.Generic_Onboarding_Travel3.svg");

            resourceDictionary.Add(DetailedOnboardingExpense1, "GARTEDOR.Mobile.Views.Images.Onboarding.Detailed_Onboarding_Expense1.svg");
            resourceDictionary.Add(DetailedOnboardingExpense2, "GARTEDOR.Mobile.Views.Images.Onboarding.Detailed_Onboarding_Expense2.svg");
            resourceDictionary.Add(DetailedOnboardingExpense3, "GARTEDOR.Mobile.Views.Images.Onboarding.Detailed_Onboarding_Expense3.svg");

            resourceDictionary.Add(DetailedOnboardingTravel1, "GARTEDOR.Mobile.Views.Images.Onboarding.Detailed_Onboarding_Travel1.svg");
            resourceDictionary.Add(DetailedOnboardingTravel2, "GARTEDOR.Mobile.Views.Images.Onboarding.Detailed_Onboarding_Travel2.svg");
            resourceDictionary.Add(DetailedOnboardingTravel3, "GARTEDOR.Mobile.Views.Images.Onboarding.Detailed_Onboarding_Travel3.svg");

            resourceDictionary.Add(GenericOnboardingApproval1, "GARTEDOR.Mobile.Views.Images.Onboarding.Generic_Onboarding_Approval1.svg");

            resourceDictionary.Add(QuickActionSearchSvgPath, "GARTEDOR.Mobile.Views.Images.QuickActions.Search.svg");
            resourceDictionary.Add(QuickActionNewExpenseSvgPath, "GARTEDOR.Mobile.Views.Images.QuickActions.New_Expense.svg");
            resourceDictionary.Add(QuickActioNewReportSvgPath, "GARTEDOR.Mobile.Views.Images.QuickActions.New_Report.svg");
            resourceDictionary.Add(QuickActioCameraSvgPath, "GARTEDOR.Mobile.Views.Images.QuickActions.Camera.svg");

            resourceDictionary.Add(ScanReceiptSvgPath, "GARTEDOR.Mobile.Views.Images.ScanReceipt.svg");

            // Targets View, so any view type can use it. Width and height always match, giving a
            // 52 or 47 square.
            resourceDictionary.Add(PinLabelStyle, new Style(typeof(Xamarin.Forms.View))
            {
                Setters = {
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = deviceInfo.ScreenWidth > isTable ? 52 : 47 },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = deviceInfo.ScreenWidth > isTable ? 52 : 47 },
                }
            });

            // Sets a width but no height; PinPadStyleiOS adds the matching height.
            resourceDictionary.Add(PinPadStyle, new Style(typeof(Button))
            {
                Setters = {
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = deviceInfo.ScreenWidth > isTable ? 64 : 55 },
                    new Setter { Property = Button.BorderRadiusProperty, Value = 3 },
                    new Setter { Property = Button.FontSizeProperty, Value = deviceInfo.ScreenWidth > isTable ? 40 : 35 },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#006FCF") },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                }
            });

            // Carries every PinPadStyle setter and adds a height equal to the width, so buttons
            // using it are square (64 by 64 above the threshold, 55 by 55 otherwise).
            resourceDictionary.Add(PinPadStyleiOS, new Style(typeof(Button))
            { 
                BaseResourceKey = PinPadStyle,
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = deviceInfo.ScreenWidth > isTable ? 64 : 55 },
                }
            });

            // Black at alpha 0.5, a half-transparent overlay colour.
            resourceDictionary.Add(GrayLoadingBackgroundColor, Color.FromRgba(0, 0, 0, 0.5));
            resourceDictionary.Add(PullToRefreshBackgroundColor, Color.FromHex("#3C4B55"));
            resourceDictionary.Add(ScreenWidth, deviceInfo.ScreenWidth);
            resourceDictionary.Add(ScreenHeight, deviceInfo.ScreenHeight);
            // Half the screen height, for example 667 gives 333.5.
            var actionBarHeight = deviceInfo.ScreenHeight / 2;
            // The value is formatted to a string, parsed back, then rounded. Math.Round uses
            // round-half-to-even, so 333.5 becomes 334 but 332.5 becomes 332.
            var actionBarHeightRounded = Math.Round(double.Parse(actionBarHeight.ToString()));
            // OnPlatform takes the iOS, Android and WinPhone values in that order, so 53 is
            // subtracted on iOS and Android and 68 on WinPhone. For example, a height of 667 gives
            // 334 minus 53, an absolute row of 281.
            resourceDictionary.Add(HomePageActionBarHeight, new GridLength(actionBarHeightRounded - Device.OnPlatform<int>(53, 53, 68), GridUnitType.Absolute));
        }
    }
}
