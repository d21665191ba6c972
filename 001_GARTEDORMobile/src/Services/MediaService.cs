/*
 * Wraps photo and PDF picking, camera permission checks and conversion of picked files into
 * NeoMediaFile objects. A pick method first checks storage (and, for photos, photo-library)
 * permission. When permission is granted it returns the picker's FileResult. Otherwise it offers
 * to open the app settings and returns null. The ToNeoMediaFile methods then read a FileResult
 * into memory, and image bytes are re-encoded as JPEG through the injected IMediaPickerService.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Resources;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Services
{
    public class MediaService : IMediaService
    {
        /// <summary>
        /// Shows the confirm prompt whenever a permission is missing.
        /// </summary>
        IDialogService Dialog { get; set; }

        /// <summary>
        /// Does the actual image resizing and re-encoding.
        /// </summary>
        IMediaPickerService MediaPickerService { get; set; }

        public MediaService(IDialogService dialogService, IMediaPickerService mediaPickerService)
        {
            Dialog = dialogService;
            MediaPickerService = mediaPickerService;
        }

        /// <summary>
        /// Both camera hardware and plugin support must be present.
        /// </summary>
        public bool CanTakePhoto => CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported;

        public bool CanPickPhoto => CrossMedia.Current.IsPickPhotoSupported;

        public async Task<FileResult> PickPhoto()
        {
            // Both permissions are requested one after the other, even if the first is refused. On
            // Android 13 or later the storage step reports Granted, so only the Photos result
            // decides there.
            var storagePermission = await GetStoragePermissionAsync();
            var photosStatus = await Permissions.RequestAsync<Permissions.Photos>();

            if (photosStatus == PermissionStatus.Granted && storagePermission == PermissionStatus.Granted)
            {
                var result = await MediaPicker.PickPhotoAsync();
                return result;
            }

            // The settings screen opens only if the user confirms. Either way null is returned, so
            // callers must treat null as "no file".
            if (await Dialog.ConfirmAsync(
                Resource.NoPermission_PhotoLibrary_Message,
                Resource.Oops_Label,
                Resource.OpenSettings_Label, Resource.Message_Cancel))
            {
                // Opening settings launches UI, so it is queued onto the main thread; the method
                // returns without waiting for it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    AppInfo.ShowSettingsUI();
                });
            }
            return null;
        }

        public async Task<FileResult> PickPDF()
        {
            var storagePermission = await GetStoragePermissionAsync();

            if (storagePermission == PermissionStatus.Granted)
            {
                var options = new PickOptions();

                // The accepted type is keyed by platform: a uniform type identifier on iOS and a
                // MIME type on Android.
                options.FileTypes = new FilePickerFileType
                                    (
                                        new Dictionary<DevicePlatform, IEnumerable<string>>
                                        {
                                            { DevicePlatform.iOS, new[] { "com.adobe.pdf" } },
                                            { DevicePlatform.Android, new[] { "application/pdf" } }
                                        }
                                    );

                var result = await FilePicker.PickAsync(options);
                return result;
            }

            if (await Dialog.ConfirmAsync(
                Resource.NoPermission_PhotoLibrary_Message,
                Resource.Oops_Label,
                Resource.OpenSettings_Label,
                Resource.Message_Cancel))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    AppInfo.ShowSettingsUI();
                });
            }
            return null;
        }

        public async Task<byte[]> GetImageAsBytesFromFileResult(FileResult file)
        {
            // A null FileResult passes through as null instead of throwing.
            if (file == null) return null;

            // The whole file is buffered in memory, and both streams are disposed when the block
            // exits.
            using (var stream = await file.OpenReadAsync())
            using (var ms = new System.IO.MemoryStream())
            {
                await stream.CopyToAsync(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The permission request runs on every call. The flag only decides whether a refusal leads
        /// to the settings prompt. The result is still false even if the user goes to settings.
        /// </summary>
        public async Task<bool> HasCameraPermission(bool demandPermisssion = false)
        {
            var cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
            if (cameraStatus == PermissionStatus.Granted) return true;
            if (!demandPermisssion) return false;

            if (await Dialog.ConfirmAsync(
                Resource.NoPermission_Camera_Message,
                Resource.Oops_Label,
                Resource.Ok_Label, "Cancel"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    AppInfo.ShowSettingsUI();
                });
            }

            return false;
        }

        public async Task<byte[]> ResizeImage(byte[] imageDataArray, NeoImageFormats formatOutput)
        {
            return await MediaPickerService.ResizeImage(imageDataArray, formatOutput);
        }

        public async Task<NeoMediaFile> ResizeNativeNeoMediaFile(IFileSystem fileSystem, NeoMediaFile file)
        {
            // Changes and returns the same instance. It is flagged as a camera file whatever its
            // origin.
            file.Data = await ResizeImage(file.Data, NeoImageFormats.Jpeg);
            file.IsFromCamera = true;
            return file;
        }

        public async Task<NeoMediaFile> ToNeoMediaFileForImages(IFileSystem fileSystem, FileResult file)
        {
            // The file must not be null, since its name is read before the bytes. For example,
            // "scan.png" becomes "scan.jpg".
            return new NeoMediaFile
            {
                // The resize re-encodes the picture as a JPEG, whatever its format was.
                FileName = System.IO.Path.ChangeExtension(file.FileName, ".jpg"),
                ContentType = "image/jpeg",
                Data = await ResizeImage(await GetImageAsBytesFromFileResult(file), NeoImageFormats.Jpeg)
            };
        }

        public async Task<NeoMediaFile> ToNeoMediaFileForPDF(IFileSystem fileSystem, FileResult file)
        {
            // The PDF keeps its original name, content type and unmodified bytes, with no
            // resizing.
            return new NeoMediaFile
            {
                FileName = file.FileName,
                ContentType = file.ContentType,
                Data = await GetImageAsBytesFromFileResult(file)
            };
        }
        async Task<PermissionStatus> GetStoragePermissionAsync()
        {
            // Storage permission is skipped, and no prompt is shown, only on Android with major
            // version 13 or higher. Every other platform or version asks for StorageRead.
            if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
            {
                // Storage permissions are no longer needed to select Photos/Videos
                return PermissionStatus.Granted;
            }
            else
            {
                return await Permissions.RequestAsync<Permissions.StorageRead>();
            }
        }
    }
}
