using Xamarin.Forms;

namespace GARTEDOR.Mobile.Resources
{
    /// <summary>
    /// Icons of the bottom tabs, platform images such as tab_home.png (see PlatformImageSource).
    /// </summary>
    public static class TabImageResources
    {
        public static ImageSource Home => PlatformImageSource.FromPlatformFile("Tab/Home.png").Value;
        public static ImageSource Search => PlatformImageSource.FromPlatformFile("Tab/Search.png").Value;
        public static ImageSource MyTrips => PlatformImageSource.FromPlatformFile("Tab/MyTrips.png").Value;
        public static ImageSource ExpenseBox => PlatformImageSource.FromPlatformFile("Tab/ExpenseBox.png").Value;
    }
}
