using System;
using GARTEDOR.Mobile.Models;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// Crop frame over InitialImage. The platform renderer sets CropAction, which crops and hands
    /// the result to CropCallback.
    /// </summary>
    public class ImageCropView : View
    {
        public byte[] InitialImage { get; set; }

        public Action<NeoMediaFile> CropCallback { get; set; }

        public Action CropAction { get; set; }
    }
}
