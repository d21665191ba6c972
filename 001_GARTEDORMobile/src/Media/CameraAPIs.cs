/*
 * Camera side, with Rear as 0 and the default, and three video quality levels.
 */
namespace GARTEDOR.Mobile.Media
{
    public enum CameraDevice
    {
        Rear,
        Front
    }
    public enum VideoQuality
    {
        Low,
        Medium,
        High
    }
}
