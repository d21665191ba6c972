/*
 * Camera and picking contract: capability flags and a camera permission check, picking photos or
 * PDFs as Xamarin.Essentials FileResult values, and turning those results into NeoMediaFile
 * objects through an IFileSystem.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;

namespace GARTEDOR.Mobile.Services
{
    public interface IMediaService
    {
        bool CanTakePhoto { get; }

        bool CanPickPhoto { get; }

        Task<FileResult> PickPhoto();

        Task<FileResult> PickPDF();

        /// <summary>
        /// Turns a FileResult into a byte array, the input type ResizeImage accepts.
        /// </summary>
        Task<byte[]> GetImageAsBytesFromFileResult(FileResult file);

        Task<bool> HasCameraPermission(bool demandPermission = false);

        /// <summary>
        /// The output format defaults to Jpeg, unlike IMediaPickerService.ResizeImage, which
        /// requires one.
        /// </summary>
        Task<byte[]> ResizeImage(byte[] imageDataArray, NeoImageFormats formatOutput = NeoImageFormats.Jpeg);

        /// <summary>
        /// The camera file with its picture resized.
        /// </summary>
        Task<NeoMediaFile> ResizeNativeNeoMediaFile(IFileSystem fileSystem, NeoMediaFile file);

        /// <summary>
        /// A picked picture, resized as a JPEG.
        /// </summary>
        Task<NeoMediaFile> ToNeoMediaFileForImages(IFileSystem fileSystem, FileResult file);

        Task<NeoMediaFile> ToNeoMediaFileForPDF(IFileSystem fileSystem, FileResult file);
    }
}
