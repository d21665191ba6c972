/*
 * Implements IFileSystem with file checks, viewing, info lookup and writing all throwing
 * NotSupportedException, so nothing touches the disk.
 */
using System.IO;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockFileSystem : IFileSystem
    {
        public MockFileSystem()
        {
        }

        /// <summary>
        /// FileExists throws instead of returning false, so callers cannot use it to check whether
        /// a file is missing.
        /// </summary>
        public bool FileExists(string fileName)
        {
            throw new System.NotSupportedException();
        }

        public Task ViewFile(string fileName)
        {
            throw new System.NotSupportedException();
        }

        public FileInfo ViewFileInfo(string fileName)
        {
            throw new System.NotSupportedException();
        }

        public Task<string> WriteAllBytes(string fileName, byte[] fileContent, bool isTempFile = false)
        {
            throw new System.NotSupportedException();
        }
    }
}
