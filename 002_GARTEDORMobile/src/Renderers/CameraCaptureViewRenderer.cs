/*
 * Renders a CameraCaptureView as an inflated camera layout whose TextureView shows a live preview
 * from the legacy Android Camera API. When an element is attached, Subscribe inflates the layout
 * and installs take, retake and finish-crop commands on it. The camera is opened when the texture
 * surface becomes available and released when that surface is destroyed. Taking a photo stops the
 * preview, JPEG-encodes the current texture bitmap into Element.PhotoInBytes and switches the
 * element to crop mode. Retaking switches back to capture mode and restarts the preview. The
 * camera, surface texture and activity fields are shared by these callbacks.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.Views;
using Android.Widget;
using GARTEDOR.Mobile.Droid;
using GARTEDOR.Mobile.Renderers;
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Camera = Android.Hardware.Camera;

[assembly: ExportRenderer(typeof(CameraCaptureView), typeof(CameraCaptureViewRenderer))]

namespace GARTEDOR.Mobile.Renderers
{
    /// <summary>
    /// As the TextureView's surface listener, this renderer ties the camera's open and release to
    /// the life of the preview surface.
    /// </summary>
    public class CameraCaptureViewRenderer : ViewRenderer<CameraCaptureView, global::Android.Views.View>, TextureView.ISurfaceTextureListener, Android.Hardware.Camera.IAutoFocusCallback
    {
        Camera camera;
        /// <summary>
        /// Serialises the element commands. For take-photo, the lock only covers queuing work to
        /// the main thread, not the capture itself, which runs later.
        /// </summary>
        private readonly object camLock = new object();
        Activity activity;
        /// <summary>
        /// The enum value is cast to int and passed to Camera.Open as the camera id. Subscribe
        /// starts it at Back.
        /// </summary>
        CameraFacing cameraType;
        TextureView textureView;
        SurfaceTexture surfaceTexture;
        global::Android.Views.View view;
        bool flashOn;

        public CameraCaptureViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CameraCaptureView> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                SetNativeControl(view);
            }

            // The old element's take-photo and finish-crop commands are cleared before the new
            // element gets fresh commands bound to this renderer.
            if (e.OldElement != null)
            {
                Unsubscribe(e);
            }
            if (e.NewElement != null)
            {
                Subscribe();
            }
        }

        private static void Unsubscribe(ElementChangedEventArgs<CameraCaptureView> e)
        {
            var oldView = e.OldElement;

            oldView.TakePhotoCommand = null;
            oldView.FinishCropCommand = null;
        }

        void Subscribe()
        {
            try
            {
                //Whether initializing control regionally or  globally making sure control is initialized has to be first steps
                activity = Context as Activity;
                // Inflated with attachToRoot false and added by AddView at the end of the try
                // block. OnLayout measures and places this view.
                view = activity.LayoutInflater.Inflate(Resource.Layout.camera, this, false);
                cameraType = CameraFacing.Back;
                // The capture is dispatched to the main thread, where the TextureView bitmap is
                // read.
                Element.TakePhotoCommand = new Command(() => {
                    lock (camLock)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await this.TakePhoto();
                        });
                    }
                });

                Element.RetakePhotoCommand = new Command(() =>
                {
                    lock (camLock)
                    {
                        ResetCaptureMode();
                    }
                });

                Element.FinishCropCommand = new Command(() =>
                {
                    lock (camLock)
                    {
                        Element.FinishedCropCallBack?.Invoke();
                    }
                });

                textureView = view.FindViewById<TextureView>(Resource.Id.textureView);
                textureView.SurfaceTextureListener = this;
                // Tapping the preview reapplies continuous focus only in capture mode, so taps on
                // the frozen photo during cropping do nothing.
                textureView.Click += (sender, e) =>
                {
                    if (Element.CropMode == KcrModes.Capture)
                    {
                        HandleAutoFocus();
                    }
                };
                AddView(view);
            }
            catch (Exception exception)
            {
                // Failures are logged through App.LogNativeError and not rethrown.
                App.LogNativeError("Android CameraCaptureViewRenderer.Subscribe", exception);
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // Gives the inflated layout exactly this renderer's size and places it at the origin.
            // For example, l=0 and r=1080 yields an exact 1080px width.
            var msw = MeasureSpec.MakeMeasureSpec(r - l, MeasureSpecMode.Exactly);
            var msh = MeasureSpec.MakeMeasureSpec(b - t, MeasureSpecMode.Exactly);

            view.Measure(msw, msh);
            view.Layout(0, 0, r - l, b - t);
        }

        public void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height)
        {
            // The camera needs a surface for its preview, so it is opened here. The TextureView is
            // pinned to the size reported for the surface.
            camera = Camera.Open((int)cameraType);
            textureView.LayoutParameters = new FrameLayout.LayoutParams(width, height);
            surfaceTexture = surface;

            camera.SetPreviewTexture(surface);
            PrepareAndStartCamera();
        }

        /// <summary>
        /// Returning true tells the TextureView it may release the surface texture itself.
        /// </summary>
        public bool OnSurfaceTextureDestroyed(SurfaceTexture surface)
        {
            camera.StopPreview();
            camera.Release();
            camera = null;

            return true;
        }

        public void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height)
        {
            PrepareAndStartCamera();
        }

        public void OnSurfaceTextureUpdated(SurfaceTexture surface)
        {

        }

        /// <summary>
        /// The preview orientation is (90 − display rotation) mod 360. For example, Rotation0 gives
        /// 90, Rotation90 gives 0, Rotation180 gives 270 and Rotation270 gives 180. Focus is then
        /// set and the preview restarted.
        /// </summary>
        void PrepareAndStartCamera()
        {
            camera.StopPreview();

            var display = activity.WindowManager.DefaultDisplay;
            if (display.Rotation == SurfaceOrientation.Rotation0)
            {
                camera.SetDisplayOrientation(90);
            }

            if (display.Rotation == SurfaceOrientation.Rotation90)
            {
                camera.SetDisplayOrientation(0);
            }

            if (display.Rotation == SurfaceOrientation.Rotation180)
            {
                camera.SetDisplayOrientation(270);
            }

            if (display.Rotation == SurfaceOrientation.Rotation270)
            {
                camera.SetDisplayOrientation(180);
            }
 
            HandleAutoFocus();
            camera.StartPreview();
        }

        /// <summary>
        /// Focus is set by switching the focus mode, not by calling autoFocus. It applies only when
        /// a surface exists and the device lists continuous-picture focus. Errors from the camera
        /// parameters are logged and swallowed.
        /// </summary>
        void HandleAutoFocus()
        {
            try
            {
                var cameraParameters = camera.GetParameters();
                var supportedFocusModes = cameraParameters.SupportedFocusModes;
                if (surfaceTexture != null && camera != null && supportedFocusModes != null && supportedFocusModes.Contains(Camera.Parameters.FocusModeContinuousPicture))
                {
                    SetFocusProperties(camera, cameraParameters);
                }
            }
            catch (Exception exception)
            {
                App.LogNativeError("Android CameraCaptureViewRenderer.HandleAutoFocus", exception);
            }
        }

        /// <summary>
        /// Toggles between the front and back cameras by releasing the current camera and opening
        /// the other one on the same surface texture. Orientation and focus are then reapplied.
        /// </summary>
        void SwitchCamera()
        {
            if (cameraType == CameraFacing.Front)
            {
                cameraType = CameraFacing.Back;
                camera.StopPreview();
                camera.Release();
                camera = Camera.Open((int)cameraType);
                camera.SetPreviewTexture(surfaceTexture);
                PrepareAndStartCamera();
            }
            else
            {
                cameraType = CameraFacing.Front;
                camera.StopPreview();
                camera.Release();
                camera = Android.Hardware.Camera.Open((int)cameraType);
                camera.SetPreviewTexture(surfaceTexture);
                PrepareAndStartCamera();
            }
        }

        async Task TakePhoto()
        {
            //Stop all camera process to free resources so you can freely manipulate the photo
            this.camera.StopPreview();

            // After StopPreview, the TextureView bitmap holds the frame left on screen.
            var image = textureView.Bitmap;
            using (MemoryStream imageStream = new MemoryStream())
            {
                // Encodes at JPEG quality 50. The bitmap is recycled right after encoding because
                // only the bytes are kept.
                await image.CompressAsync(Bitmap.CompressFormat.Jpeg, 50, imageStream);
                image.Recycle();
                Element.PhotoInBytes = imageStream.ToArray();
            }

            // In crop mode taps no longer refocus. RetakePhotoCommand sets capture mode again.
            Element.CropMode = KcrModes.Crop;
        }

        private void ResetCaptureMode()
        {
            Element.CropMode = KcrModes.Capture;
            // If the surface has been destroyed, camera is null and the preview restart is
            // skipped.
            camera?.StartPreview();
            HandleAutoFocus();
        }

        /// <summary>
        /// Autofocus callback. When the camera supports continuous-picture focus but is not in it
        /// yet, it switches to that mode and restarts the preview.
        /// </summary>
        public void OnAutoFocus(bool success, Camera camera)
        {
            try
            {
                var cameraParameters = camera.GetParameters();
                if (cameraParameters.SupportedFocusModes.Contains(Camera.Parameters.FocusModeContinuousPicture) && cameraParameters.FocusMode != Camera.Parameters.FocusModeContinuousPicture)
                {
                    SetFocusProperties(camera, cameraParameters);
                    camera.StartPreview();
                }
            }
            catch (Exception exception)
            {
                App.LogNativeError("Android CameraCaptureViewRenderer.OnAutoFocus", exception);
            }
        }

        /// <summary>
        /// Uses continuous-picture mode with FocusAreas cleared, which leaves the focus region to
        /// the driver. FocusAreas is touched only when the device supports at least one focus area.
        /// </summary>
        private void SetFocusProperties(Camera camera, Camera.Parameters cameraParameters)
        {
            cameraParameters.FocusMode = Camera.Parameters.FocusModeContinuousPicture;
            if (cameraParameters.MaxNumFocusAreas > 0)
            {
                cameraParameters.FocusAreas = null;
            }

            camera.SetParameters(cameraParameters);
        }
    }
}
