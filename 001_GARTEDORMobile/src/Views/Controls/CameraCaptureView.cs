/*
 * Holds the state shared between the receipt camera preview and its platform renderer: the
 * captured bytes, the capture-or-crop mode and the three commands. These are plain fields, not
 * bindable properties, and each raises PropertyChanged only when Set finds a new value. A change
 * of CropMode also announces IsCaptureMode and IsCropMode, so bindings on those two flags follow
 * the mode.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// Camera preview for a receipt: the platform renderer sets the commands, takes the photo into
    /// PhotoInBytes and switches CropMode from capture to crop.
    /// </summary>
    public class CameraCaptureView : View
    {
        byte[] photoInBytes;
        KcrModes cropMode = KcrModes.Capture;
        ICommand takePhotoCommand;
        ICommand retakePhotoCommand;
        ICommand finishCropCommand;

        public byte[] PhotoInBytes
        {
            get => photoInBytes;
            set => Set(ref photoInBytes, value);
        }

        public KcrModes CropMode
        {
            get => cropMode;
            set
            {
                // Set returns false when the mode is unchanged, so the two flags are announced
                // again only on a real switch, e.g. Capture to Crop.
                if (!Set(ref cropMode, value))
                    return;
                OnPropertyChanged(nameof(IsCaptureMode));
                OnPropertyChanged(nameof(IsCropMode));
            }
        }

        public bool IsCaptureMode => CropMode == KcrModes.Capture;

        public bool IsCropMode => CropMode == KcrModes.Crop;

        public ICommand TakePhotoCommand
        {
            get => takePhotoCommand;
            set => Set(ref takePhotoCommand, value);
        }

        public ICommand RetakePhotoCommand
        {
            get => retakePhotoCommand;
            set => Set(ref retakePhotoCommand, value);
        }

        public ICommand FinishCropCommand
        {
            get => finishCropCommand;
            set => Set(ref finishCropCommand, value);
        }

        /// <summary>
        /// Run by the renderer once FinishCropCommand has finished the crop.
        /// </summary>
        public System.Action FinishedCropCallBack { get; set; }

        /// <summary>
        /// Compares with Equals, so for PhotoInBytes and the commands the same instance counts as
        /// no change, while a new array with equal bytes counts as a change; propertyName defaults
        /// to the name of the calling property.
        /// </summary>
        bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
