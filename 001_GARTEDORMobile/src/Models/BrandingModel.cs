namespace GARTEDOR.Mobile.Models
{
    /// <summary>
    /// The company's logos (platform image names or downloaded files, with the URL each came
    /// from) and colours (hex strings).
    /// </summary>
    public class BrandingModel
    {
        /// <summary>
        /// A new instance on every read, so a caller may change it freely.
        /// </summary>
        public static BrandingModel Default => new BrandingModel
        {
            NavBarLogo = "bar_logo.png",
            SplashImage = "splash_logo.png",
            NavBarBgColor = "#FFFFFF",
            NavBarTextColor = "#3C4B55",
            StatusBgColor = "#FFFFFFFF",
            BgContrastTextColor = "#3C4B55",
            TabBarBgColor = "#FFFFFF",
            TabBarTextColor = "#006FCF",
            ContentBgColor = "#FFFFFF",
            ButtonBgColor = "#006FCF",
            ButtonTextColor = "#FFFFFF",
            MenuBgColor = "#FFFFFF",
            MenuTextColor = "#3C4B55",
            MenuBadgeBgColor = "#CF0000",
            MenuBadgeTextColor = "#FFFFFF"
        };

        public string NavBarLogo { get; set; }
        public string NavBarLogoURL { get; set; }
        public string SplashImage { get; set; }
        public string SplashImageURL { get; set; }
        public string NavBarBgColor { get; set; }
        public string NavBarTextColor { get; set; }
        public string StatusBgColor { get; set; }
        public string BgContrastTextColor { get; set; }
        public string TabBarBgColor { get; set; }
        public string TabBarTextColor { get; set; }
        public string ContentBgColor { get; set; }
        public string ButtonBgColor { get; set; }
        public string ButtonTextColor { get; set; }
        public string MenuBgColor { get; set; }
        public string MenuTextColor { get; set; }
        public string MenuBadgeBgColor { get; set; }
        public string MenuBadgeTextColor { get; set; }
    }
}
