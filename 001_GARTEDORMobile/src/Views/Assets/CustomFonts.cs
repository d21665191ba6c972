using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Assets
{
    /// <summary>
    /// Font sizes kept in the application resources under the names of these members.
    /// </summary>
    public static class CustomFonts
    {
        public static double ListSecondaryLabelFont => (double)Application.Current.Resources[nameof(ListSecondaryLabelFont)];
    }
}
