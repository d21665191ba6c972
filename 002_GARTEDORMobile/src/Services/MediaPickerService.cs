/*
 * Decodes a picture with SkiaSharp, then scales it down so its longer side is at most MaxSide
 * while keeping its proportions. It then re-encodes the result as JPEG at Quality, all on a
 * background task.
 */
using System;
using System.Threading.Tasks;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Services;
using SkiaSharp;

[assembly: Xamarin.Forms.Dependency(typeof(MediaPickerService))]

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Shrinks pictures for upload: at most 1600 pixels on the longer side (smaller ones keep their
    /// size), re-encoded at quality 80.
    /// </summary>
    public class MediaPickerService : IMediaPickerService
    {
        const int MaxSide = 1600;
        const int Quality = 80;

        public static void Initialize() => Xamarin.Forms.DependencyService.Register<IMediaPickerService, MediaPickerService>();

        public Task<byte[]> ResizeImage(byte[] imageDataArray, NeoImageFormats formatOutput) => Task.Run(() =>
        {
            // Data that does not decode throws ArgumentException, which the returned task carries
            // to the awaiting caller.
            using var original = SKBitmap.Decode(imageDataArray) ?? throw new ArgumentException("The data is not a picture.", nameof(imageDataArray));
            // For example, 4000×3000 gives a scale of 0.4 and a 1600×1200 result, while 800×600
            // gives 1 and keeps its size.
            var scale = Math.Min(1, (double)MaxSide / Math.Max(original.Width, original.Height));
            using var resized = original.Resize(new SKImageInfo((int)Math.Round(original.Width * scale), (int)Math.Round(original.Height * scale)), SKFilterQuality.High);
            using var image = SKImage.FromBitmap(resized);
            return image.Encode(SKEncodedImageFormat.Jpeg, Quality).ToArray();
        });
    }
}
