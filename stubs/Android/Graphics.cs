// Stands in for Android.Graphics of Mono.Android: colours, bitmaps (decoded and encoded with SkiaSharp) and the texture a camera fills.
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb) { this.argb = argb; }

        public static Color Transparent => new Color(0);

        public static Color Argb(int alpha, int red, int green, int blue) => new Color((alpha << 24) | (red << 16) | (green << 8) | blue);

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public static implicit operator int(Color color) => color.argb;
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(SKBitmap pixels) { Pixels = pixels; }

        internal SKBitmap Pixels { get; private set; }

        public int Width => Pixels.Width;
        public int Height => Pixels.Height;
        public bool IsRecycled => Pixels == null;

        // A blank (white) bitmap.
        public static Bitmap CreateBitmap(int width, int height)
        {
            // New bitmaps are white in this stub, while Android's start with every pixel
            // transparent.
            var pixels = new SKBitmap(width, height);
            pixels.Erase(SKColors.White);
            return new Bitmap(pixels);
        }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            var pixels = new SKBitmap(width, height);
            // The bool from ExtractSubset is ignored, so a rectangle outside the source raises no
            // error here, while Android throws IllegalArgumentException.
            source.Pixels.ExtractSubset(pixels, SKRectI.Create(x, y, width, height));
            return new Bitmap(pixels.Copy());
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new Bitmap(src.Pixels.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? SKFilterQuality.High : SKFilterQuality.None));

        public Bitmap Copy() => new Bitmap(Pixels.Copy());

        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) => Task.Run(() => Pixels.Encode(stream, format.Format, quality));

        public void Recycle()
        {
            Pixels?.Dispose();
            Pixels = null;
        }

        public sealed class CompressFormat
        {
            CompressFormat(SKEncodedImageFormat format) { Format = format; }

            internal SKEncodedImageFormat Format { get; }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
        }
    }

    public static class BitmapFactory
    {
        // Null when the bytes are not a picture.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var pixels = SKBitmap.Decode(new System.ReadOnlySpan<byte>(data, offset, length));
            return pixels == null ? null : new Bitmap(pixels);
        }
    }

    public struct Rect
    {
        public Rect(int left, int top, int right, int bottom) => (Left, Top, Right, Bottom) = (left, top, right, bottom);

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
    }

    // The frames a producer (the camera) puts on screen; the latest is kept.
    public class SurfaceTexture : Java.Lang.Object
    {
        public Bitmap Frame { get; internal set; }
    }
}
