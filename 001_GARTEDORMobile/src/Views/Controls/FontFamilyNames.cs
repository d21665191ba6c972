/*
 * Names the three Open Sans weights: bold, regular and semibold.
 */
namespace GARTEDOR.Mobile.Views.Controls
{
    public enum FontFamilyNames
    {
        OpenSans_Bold,
        OpenSans_Regular,
        OpenSans_SemiBold,
    }
}
