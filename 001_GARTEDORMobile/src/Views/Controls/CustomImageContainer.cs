/*
 * Composites an embedded picture onto the background colour with SkiaSharp and shows the result as
 * a PNG. Any change of Source, Blend or BackgroundColor reruns Render. Render reads the resource
 * from the App assembly and clears a canvas of the bitmap's size to the background. It then draws
 * the bitmap with the blend mode and hands the encoded bytes to the inner image.
 */
using System.IO;
using System.Runtime.CompilerServices;
using SkiaSharp;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// Shows the embedded picture named by Source laid over the BackgroundColor with the Blend mode,
    /// e.g. the theme photo tinted by the branding colour.
    /// </summary>
    public class CustomImageContainer : ContentView
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(CustomImageContainer));

        public static readonly BindableProperty BlendProperty = BindableProperty.Create(nameof(Blend), typeof(SKBlendMode), typeof(CustomImageContainer), SKBlendMode.SrcOver);

        readonly Image image = new Image { Aspect = Aspect.AspectFill };

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public SKBlendMode Blend
        {
            get => (SKBlendMode)GetValue(BlendProperty);
            set => SetValue(BlendProperty, value);
        }

        public CustomImageContainer()
        {
            Content = image;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // BackgroundColor is included because the background is drawn into the rendered
            // bitmap, not by the view.
            if (propertyName == nameof(Source) || propertyName == nameof(Blend) || propertyName == nameof(BackgroundColor))
                Render();
        }

        void Render()
        {
            // A null Source clears the picture without reading the assembly resources.
            if (Source == null)
            {
                image.Source = null;
                return;
            }

            // Source is used as the full manifest resource name within the App assembly.
            using (var stream = typeof(App).Assembly.GetManifestResourceStream(Source))
            using (var bitmap = SKBitmap.Decode(stream))
            using (var surface = SKSurface.Create(new SKImageInfo(bitmap.Width, bitmap.Height)))
            using (var paint = new SKPaint { BlendMode = Blend })
            {
                // Color.Default has components of -1, so it is swapped for transparent before the
                // 0 to 1 channels are scaled to bytes, e.g. R 0.5 gives 127.
                var background = BackgroundColor == Color.Default ? Color.Transparent : BackgroundColor;
                surface.Canvas.Clear(new SKColor((byte)(background.R * 255), (byte)(background.G * 255), (byte)(background.B * 255), (byte)(background.A * 255)));
                surface.Canvas.DrawBitmap(bitmap, 0, 0, paint);
                using (var snapshot = surface.Snapshot())
                using (var png = snapshot.Encode(SKEncodedImageFormat.Png, 100))
                {
                    // The bytes are copied out before png is disposed, and the factory opens a new
                    // MemoryStream over them each time the image loads.
                    var bytes = png.ToArray();
                    image.Source = ImageSource.FromStream(() => new MemoryStream(bytes));
                }
            }
        }
    }
}
