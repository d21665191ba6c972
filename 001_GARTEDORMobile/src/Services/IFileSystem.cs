/*
 * FileExists and ViewFileInfo answer synchronously, while WriteAllBytes and ViewFile return Tasks;
 * WriteAllBytes yields a string, and isTempFile is false by default.
 */
using System.IO;
using System.Threading.Tasks;
using GARTEDOR.Mobile.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Services
{
    public interface IFileSystem
    {
        bool FileExists(string fileName);

        Task<string> WriteAllBytes(string fileName, byte[] fileContent, bool isTempFile = false);

        Task ViewFile(string fileName);

        FileInfo ViewFileInfo(string fileName);
    }
}
