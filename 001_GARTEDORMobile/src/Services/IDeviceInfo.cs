/*
 * Read-only device facts: screen height and width as ints, identity and OS strings, front and rear
 * camera availability, and a simulator flag.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Services
{
    public interface IDeviceInfo
    {
        int ScreenHeight { get; }

        int ScreenWidth { get; }

        string DeviceId { get; }

        string Manufacturer { get; }

        string Model { get; }

        string OperatingSystem { get; }

        bool IsFrontCameraAvailable { get; }

        bool IsRearCameraAvailable { get; }

        bool IsSimulator { get; }
    }
}
