/*
 * Internal enum of file sources, alone or combined, plus an Unsupported value.
 */
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    enum NeoFileRequestTypes
    {
        Unsupported,
        Camera,
        Gallery,
        Pdf,
        Camera_Gallery,
        Camera_Pdf,
        Camera_Gallery_Pdf
    }
}
