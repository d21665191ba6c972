/*
 * Implements IMediaPickerService with a ResizeImage that throws NotSupportedException
 * synchronously, so no image bytes are resized or returned.
 */
using System;
using System.Threading.Tasks;
using GARTEDOR.Mobile.Core;

namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockMediaPickerService : IMediaPickerService
    {
        public MockMediaPickerService()
        {
        }

        public Task<byte[]> ResizeImage(byte[] imageDataArray, NeoImageFormats formatOutput)
        {
            throw new NotSupportedException();
        }
    }
}
