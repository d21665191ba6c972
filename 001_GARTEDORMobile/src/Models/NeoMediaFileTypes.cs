/*
 * Media kinds; image is 0, so an unset value reads as image.
 */
using Xamarin.Forms;
using GARTEDOR.Mobile.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace GARTEDOR.Mobile.Models
{
    public enum NeoMediaFileTypes
    {
        image,
        pdf,
        unsupported
    }
}
