// Stands in for Android.Hardware.Camera of Mono.Android: the device's cameras, previewing what they see (Scene, set by the host) into a texture.
using System.Collections.Generic;
using Android.Graphics;
using SkiaSharp;

namespace Android.Hardware
{
    public enum CameraFacing { Back = 0, Front = 1 }

    public class Camera : Java.Lang.Object
    {
        static readonly object owner = new object();
        static Camera opened;

        Parameters parameters = new Parameters();
        SurfaceTexture preview;
        int displayOrientation;

        Camera() { }

        // What the lens sees; blank until the host puts something in front of it.
        public static Bitmap Scene { get; set; } = Bitmap.CreateBitmap(640, 480);

        public bool IsPreviewing { get; private set; }

        // One app at a time holds the camera, until it releases it.
        public static Camera Open(int cameraId)
        {
            // cameraId is ignored here, so front and back are one camera that sees the same Scene,
            // while Android opens the camera with that id.
            lock (owner)
            {
                if (opened != null)
                {
                    throw new Java.Lang.Exception("Fail to connect to camera service");
                }
                return opened = new Camera();
            }
        }

        public void Release()
        {
            lock (owner)
            {
                StopPreview();
                if (opened == this)
                {
                    opened = null;
                }
            }
        }

        public void SetPreviewTexture(SurfaceTexture surfaceTexture) => preview = surfaceTexture;

        public void SetDisplayOrientation(int degrees) => displayOrientation = degrees;

        // The preview shows the scene turned by the display orientation.
        public void StartPreview()
        {
            IsPreviewing = true;
            if (preview == null)
            {
                return;
            }
            // One frame is drawn, at this call, while Android streams frames until StopPreview, so
            // a Scene set later shows here only after the next StartPreview.
            var scene = Scene.Pixels;
            var turned = displayOrientation % 180 == 0 ? new SKBitmap(scene.Width, scene.Height) : new SKBitmap(scene.Height, scene.Width);
            using (var canvas = new SKCanvas(turned))
            {
                canvas.Translate(turned.Width / 2f, turned.Height / 2f);
                canvas.RotateDegrees(displayOrientation);
                canvas.DrawBitmap(scene, -scene.Width / 2f, -scene.Height / 2f);
            }
            preview.Frame = new Bitmap(turned);
        }

        public void StopPreview() => IsPreviewing = false;

        public Parameters GetParameters() => parameters.Copy();

        public void SetParameters(Parameters value) => parameters = value.Copy();

        public interface IAutoFocusCallback
        {
            void OnAutoFocus(bool success, Camera camera);
        }

        public class Area : Java.Lang.Object
        {
        }

        public class Parameters : Java.Lang.Object
        {
            public const string FocusModeAuto = "auto";
            public const string FocusModeContinuousPicture = "continuous-picture";

            public IList<string> SupportedFocusModes { get; private set; } = new List<string> { FocusModeAuto, FocusModeContinuousPicture };
            public string FocusMode { get; set; } = FocusModeAuto;
            public int MaxNumFocusAreas { get; private set; } = 1;
            public IList<Area> FocusAreas { get; set; }

            internal Parameters Copy() => (Parameters)MemberwiseClone();
        }
    }
}
