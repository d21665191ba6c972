using System.IO;
using System.Threading.Tasks;
using Android.Content;
using GARTEDOR.Mobile.Services;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(FileSystem))]

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Files in the app's data folder, temporary ones in its cache; a name is taken inside the
    /// folder, a full path as it is.
    /// </summary>
    public class FileSystem : IFileSystem
    {
        static string PathOf(string fileName, bool isTempFile = false) =>
            Path.Combine(isTempFile ? Application.Context.CacheDir.AbsolutePath : Application.Context.FilesDir.AbsolutePath, fileName);

        public bool FileExists(string fileName) => !string.IsNullOrEmpty(fileName) && File.Exists(PathOf(fileName));

        /// <summary>
        /// Returns the full path of the file written.
        /// </summary>
        public async Task<string> WriteAllBytes(string fileName, byte[] fileContent, bool isTempFile = false)
        {
            var path = PathOf(fileName, isTempFile);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            await File.WriteAllBytesAsync(path, fileContent);
            return path;
        }

        /// <summary>
        /// Opens the file in the app the device has for its type (a PDF viewer for a .pdf).
        /// </summary>
        public Task ViewFile(string fileName)
        {
            var type = Path.GetExtension(fileName).ToLowerInvariant() == ".pdf" ? "application/pdf" : "*/*";
            var intent = new Intent(Intent.ActionView).SetDataAndType(Android.Net.Uri.Parse("file://" + PathOf(fileName)), type);
            Application.Context.StartActivity(intent);
            return Task.CompletedTask;
        }

        public FileInfo ViewFileInfo(string fileName) => new FileInfo(PathOf(fileName));
    }
}
