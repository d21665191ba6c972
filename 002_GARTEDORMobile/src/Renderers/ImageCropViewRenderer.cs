/*
 * Hosts an ImageCropView in a native CropImageView from the image cropper library. When the native
 * control is first created, it loads the element's InitialImage bytes as a bitmap. It also
 * installs a CropAction that, on the main thread, takes the cropped bitmap, converts it with
 * Utils.ToNeoMediaFile and passes the result to CropCallback.
 */
using Com.Theartofdev.Edmodo.Cropper;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Renderers;
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Button = Android.Widget.Button;

[assembly: ExportRenderer(typeof(ImageCropView), typeof(ImageCropViewRenderer))]

namespace GARTEDOR.Mobile.Renderers
{
    public class ImageCropViewRenderer : ViewRenderer<ImageCropView, CropImageView>
    {
        private ImageCropView localControl;

        public ImageCropViewRenderer(Android.Content.Context context) : base(context)
        {
        }

        /// <summary>
        /// Converts a completed crop result the same way CropAction does, then calls CropCallback
        /// if both an element and a callback are set.
        /// </summary>
        public async void OnCropImageComplete(CropImageView cropImageView, CropImageView.CropResult cropResult)
        {
            var result = await Utils.ToNeoMediaFile(cropResult.Bitmap);
            localControl?.CropCallback?.Invoke(result);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ImageCropView> e)
        {
            base.OnElementChanged(e);
            // Setup runs only when no native control exists yet, so a later element change keeps
            // the first element's image and CropAction.
            if (Control == null)
            {
                var cropImageView = new CropImageView(Context);

                SetNativeControl(cropImageView);

                localControl = e.NewElement;

                if (localControl == null)
                {
                    return;
                }

                var bitmap = Utils.BytesToBitmapImage(localControl.InitialImage);
                Control.SetImageBitmap(bitmap);

                localControl.CropAction = () =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var result = await Utils.ToNeoMediaFile(Control.GetCroppedImage(0, 0, CropImageView.RequestSizeOptions.ResizeExact));
                        localControl.CropCallback(result);
                    });
                };
            }
        }
    }
}
