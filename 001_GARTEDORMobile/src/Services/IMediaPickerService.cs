
/*
 * Resizes image bytes to a required NeoImageFormats value, whereas IMediaService.ResizeImage
 * defaults to Jpeg.
 */
namespace GARTEDOR.Mobile.Services
{
    public interface IMediaPickerService
    {
        System.Threading.Tasks.Task<byte[]> ResizeImage(byte[] imageDataArray, GARTEDOR.Mobile.Core.NeoImageFormats formatOutput);
    }

}
