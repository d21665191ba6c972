// Stand-in for Xamarin.Essentials MediaPicker, FilePicker and FileResult: the user's pick is the file the host sets (null: the user cancels).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        public string ContentType => Path.GetExtension(FullPath).ToLowerInvariant() switch
        {
            ".pdf" => "application/pdf",
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            _ => "application/octet-stream"
        };

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class MediaPicker
    {
        /// <summary>Host hook: the photo the user picks from the gallery.</summary>
        public static FileResult PickedPhoto { get; set; }

        public static Task<FileResult> PickPhotoAsync() => Task.FromResult(PickedPhoto);
    }

    public class FilePickerFileType
    {
        readonly IDictionary<DevicePlatform, IEnumerable<string>> fileTypes;

        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes) => this.fileTypes = fileTypes;

        /// <summary>The types offered on this device's platform; null offers every file.</summary>
        public IEnumerable<string> Value => fileTypes.TryGetValue(DeviceInfo.Platform, out var types) ? types : null;
    }

    public class PickOptions
    {
        public FilePickerFileType FileTypes { get; set; }
    }

    public static class FilePicker
    {
        /// <summary>Host hook: the file the user picks.</summary>
        public static FileResult PickedFile { get; set; }

        /// <summary>Only a file of a type the picker offers can be picked.</summary>
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var types = options?.FileTypes?.Value;
            return Task.FromResult(PickedFile != null && (types == null || types.Contains(PickedFile.ContentType)) ? PickedFile : null);
        }
    }
}
