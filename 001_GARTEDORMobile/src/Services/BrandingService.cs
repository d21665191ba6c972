/*
 * Applies and refreshes the app's theming. LoadBranding copies the BrandingModel stored in
 * settings into named application resources (two images and hex colours) and repaints the main
 * page when it is a NavigationPage. UpdateBranding fetches UI customization settings over REST and
 * overwrites the nav bar, menu and status colours on the stored or default model. It then has the
 * two helpers download the header logo and splash image when needed. Finally, on the main thread,
 * it saves the model and calls LoadBranding. Exceptions in UpdateBranding and its helpers are
 * logged, not rethrown.
 */
using Autofac;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Services
{
	public class BrandingService : IBrandingService
    {
        /// <summary>
        /// Each property resolves its service from the container on every access.
        /// </summary>
        private ISettingsService settigs => App.Container.Resolve<ISettingsService>();
        private IRestClientService client => App.Container.Resolve<IRestClientService>();
        private IFileSystem fileSystem => App.Container.Resolve<IFileSystem>();


        public void LoadBranding()
        {
            App.Logger.Debug("INFO", "BrandingService.LoadBranding");

            ResourceDictionary resource = Application.Current.Resources;
            var branding = App.Container.Resolve<ISettingsService>().Branding;

            // With no stored branding, the resource dictionary is left exactly as it was.
            if (branding == null)
                return;

            // A value equal to the default's image name is loaded through the platform image
            // source. Any other value is taken as the path of a downloaded file.
            resource["NavBarLogo"] = branding.NavBarLogo == Models.BrandingModel.Default.NavBarLogo ? Resources.PlatformImageSource.FromPlatformFile(branding.NavBarLogo).Value : ImageSource.FromFile(branding.NavBarLogo);
            resource["SplashImage"] = branding.SplashImage == Models.BrandingModel.Default.SplashImage ? Resources.PlatformImageSource.FromPlatformFile(branding.SplashImage).Value : ImageSource.FromFile(branding.SplashImage);
            resource["NavBarBgColor"] = Color.FromHex(branding.NavBarBgColor);
            // Only the nav bar text colour falls back to the default when it is null.
            resource["NavBarTextColor"] = Color.FromHex(branding.NavBarTextColor ?? Models.BrandingModel.Default.NavBarTextColor);
            resource["StatusBgColor"] = Color.FromHex(branding.StatusBgColor);
            resource["BgContrastTextColor"] = Color.FromHex(branding.BgContrastTextColor);
            resource["TabBarBgColor"] = Color.FromHex(branding.TabBarBgColor);
            resource["TabBarTextColor"] = Color.FromHex(branding.TabBarTextColor);
            resource["ContentBgColor"] = Color.FromHex(branding.ContentBgColor);
            resource["ButtonBgColor"] = Color.FromHex(branding.ButtonBgColor);
            resource["ButtonTextColor"] = Color.FromHex(branding.ButtonTextColor);
            resource["MenuBgColor"] = Color.FromHex(branding.MenuBgColor);
            resource["MenuTextColor"] = Color.FromHex(branding.MenuTextColor);
            resource["MenuBadgeBgColor"] = Color.FromHex(branding.MenuBadgeBgColor);
            resource["MenuBadgeTextColor"] = Color.FromHex(branding.MenuBadgeTextColor);

            // The bar text uses BgContrastTextColor, not NavBarTextColor. The background falls
            // back to Color.Default if the resource does not hold a Color.
            if (Application.Current.MainPage is NavigationPage nav)
            {
                nav.BarBackgroundColor = (Color)resource["NavBarBgColor"];
                nav.BarTextColor = (Color)resource["BgContrastTextColor"];
                nav.BackgroundColor = resource["StatusBgColor"] as Color? ?? Color.Default;
            }
        }


        public async Task UpdateBranding()
        {
            App.Logger.Debug("INFO", "BrandingService.UpdateBranding");
            try
            {
                var customizationSettingsResponse = await client.GetUICustomizationSettings();
                // A non-Ok status or null data ends the update before anything is changed.
                if (customizationSettingsResponse.Status != Core.GARTEDORRestStatus.Ok)
                    return;

                var customizationSettings = customizationSettingsResponse.Data;

                if (customizationSettings == null)
                    return;

                var currentBranding = settigs.Branding;

                if (currentBranding == null)
                    currentBranding = Models.BrandingModel.Default;


                currentBranding.NavBarBgColor = customizationSettings.HeaderTilesBackgroundColor;
                currentBranding.NavBarTextColor = customizationSettings.HeaderTilesFontColor;
                currentBranding.MenuBgColor = customizationSettings.HeaderTilesBackgroundColor;
                // The status bar background is always forced to opaque white, whatever the server
                // sends.
                currentBranding.StatusBgColor = "#FFFFFFFF";

                // An unparsable or relative URL becomes the relative "/". The helpers then see
                // IsAbsoluteUri as false and skip the download, keeping the current image.
                if (!Uri.TryCreate(customizationSettings.MobileHeaderLogoUrl, UriKind.Absolute, out Uri mobileHeaderUri))
                {
                    mobileHeaderUri = new Uri("/", UriKind.Relative);
                }

                if (!Uri.TryCreate(customizationSettings.MobileSplashScreenLogoUrl, UriKind.Absolute, out Uri mobileSplashUri))
                {
                    mobileSplashUri = new Uri("/", UriKind.Relative);
                }

                // Each helper changes the model only after a successful download and write, so the
                // saved model mixes new colours with either new or previous images.
                await GetNavBarLogoFiles(currentBranding, mobileHeaderUri);

                await GetSplashFiles(currentBranding, mobileSplashUri);

                // Saving and applying run together on the main thread, because LoadBranding writes
                // Application resources and the main page.
                Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        settigs.Branding = currentBranding;
                        LoadBranding();
                    }
                    );
            }
            catch (Exception exp)
            {
                App.LogNativeError("BrandingService.UpdateBranding", exp);

                App.Logger.Error("BrandingService.UpdateBranding", exp.Message);
            }
        }

        private async Task GetSplashFiles(Models.BrandingModel currentBranding, Uri mobileSplashUri)
        {
            try
            {
                string splashFileName = mobileSplashUri.IsAbsoluteUri ? mobileSplashUri.LocalPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() : "";

                if (mobileSplashUri.IsAbsoluteUri && !string.IsNullOrWhiteSpace(mobileSplashUri.AbsoluteUri) && !string.IsNullOrWhiteSpace(splashFileName))
                {
                    // The image is downloaded again only when the URL differs from the one last
                    // saved or the cached file is missing.
                    if (currentBranding.SplashImageURL != mobileSplashUri?.AbsoluteUri || !fileSystem.FileExists(currentBranding.SplashImage))
                    {
                        // Only names ending in .png or .jpg are fetched, in any letter case. Any
                        // other extension leaves the previous image in place.
                        if (splashFileName.ToLower().EndsWith(".png") || splashFileName.ToLower().EndsWith(".jpg"))
                        {
                            var downloadContent = await client.DownloadFile(mobileSplashUri);
                            if (downloadContent.Status == Core.GARTEDORRestStatus.Ok)
                            {
                                currentBranding.SplashImage = await fileSystem.WriteAllBytes(splashFileName, downloadContent.Data, false);
                                // The URL is recorded only after the write succeeds, so a failed
                                // download is retried on the next update.
                                currentBranding.SplashImageURL = mobileSplashUri?.AbsoluteUri;
                            }
                        }
                    }

                }
            }
            catch (Exception exp)
            {
                // The error is swallowed here, so a failed image does not stop UpdateBranding from
                // saving the new colours.
                App.LogNativeError("BrandingService.GetSplashFiles", exp);

                App.Logger.Error("BrandingService.GetSplashFiles", exp.Message);
            }
        }

        private async Task GetNavBarLogoFiles(Models.BrandingModel currentBranding, Uri mobileHeaderUri)
        {
            try
            {
                string logoFileName = mobileHeaderUri.IsAbsoluteUri ? mobileHeaderUri.LocalPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() : "";

                if (mobileHeaderUri.IsAbsoluteUri && !string.IsNullOrWhiteSpace(mobileHeaderUri.AbsoluteUri) && !string.IsNullOrWhiteSpace(logoFileName))
                {
                    // This is the same rule as for the splash image: fetch only on a changed URL
                    // or a missing local file.
                    if (mobileHeaderUri.AbsoluteUri != currentBranding.NavBarLogoURL || !fileSystem.FileExists(currentBranding.NavBarLogo))
                    {
                        if (logoFileName.ToLower().EndsWith(".png") || logoFileName.ToLower().EndsWith(".jpg"))
                        {
                            var downloadContent = await client.DownloadFile(mobileHeaderUri);
                            if (downloadContent.Status == Core.GARTEDORRestStatus.Ok)
                            {
                                // Both images are written under their URL file name, the logo's
                                // prefixed, so a logo and splash with the same name keep apart.
                                currentBranding.NavBarLogo = await fileSystem.WriteAllBytes("navbar_" + logoFileName, downloadContent.Data, false);
                                // The URL is stored only after the file has been written, so a
                                // failure is retried on the next update.
                                currentBranding.NavBarLogoURL = mobileHeaderUri?.AbsoluteUri;
                            }
                        }
                    }

                }
            }
            catch (Exception exp)
            {
                App.LogNativeError("BrandingService.GetNavBarLogoFiles", exp);

                App.Logger.Error("BrandingService.GetNavBarLogoFiles", exp.Message);
            }
        }
    }
}
