/*
 * Plain menu option data: a display label, the CertifLabel text, an image name string and the
 * option type.
 */
using GARTEDOR.Mobile.Core;

namespace GARTEDOR.Mobile.Models
{
    public class MenuOptionModel
    {
        public string Label { get; set; }

        public string CertifLabel { get; set; }

        public string Image { get; set; }

        public MenuOptionType OptionType { get; set; }
    }
}
