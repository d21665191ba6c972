/*
 * Pairs a service type's name with the image shown for it.
 */
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Models
{
    public class ServiceTypeImageModel
    {
        public string ServiceName { get; set; }
        public ImageSource ServiceImage { get; set; }
    }
}
