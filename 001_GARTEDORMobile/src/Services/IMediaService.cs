using System.Threading.Tasks;
using Xamarin.Essentials;
using GARTEDOR.Mobile.Core;

namespace GARTEDOR.Mobile.Services
{
    public interface IMediaService
    {
        bool CanTakePhoto { get; }

        bool CanPickPhoto { get; }

        Task<FileResult> PickPhoto();

        Task<FileResult> PickPDF();

        Task<byte[]> GetImageAsBytesFromFileResult(FileResult file);

        /// <summary>
        /// demandPermission defaults to false.
        /// </summary>
        Task<bool> HasCameraPermission(bool demandPermission = false);

        /// <summary>
        /// The output format defaults to Jpeg when none is given.
        /// </summary>
        Task<byte[]> ResizeImage(byte[] imageDataArray, NeoImageFormats formatOutput = NeoImageFormats.Jpeg);
    }
}
