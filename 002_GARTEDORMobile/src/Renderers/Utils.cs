/*
 * Android helpers that convert between Bitmap and NeoMediaFile. One encodes a bitmap as a camera
 * JPEG with a time-stamped name, and the other decodes image bytes back into a Bitmap.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using GARTEDOR.Mobile.Models;

namespace GARTEDOR.Mobile.Renderers
{
    public static class Utils
    {
        /// <summary>
        /// The picture as a JPEG taken with the camera, named by the time it was made.
        /// </summary>
        public static async Task<NeoMediaFile> ToNeoMediaFile(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                // Quality 100 is the highest JPEG setting. The whole image is held in memory, and
                // the stream is disposed only after ToArray has copied its bytes.
                await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 100, stream);
                return new NeoMediaFile
                {
                    FileName = $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}.jpg",
                    ContentType = "image/jpeg",
                    Data = stream.ToArray(),
                    IsFromCamera = true,
                };
            }
        }

        /// <summary>
        /// Decodes the whole array. BitmapFactory returns null for bytes it cannot decode.
        /// </summary>
        public static Bitmap BytesToBitmapImage(byte[] imageData) => BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
    }
}
