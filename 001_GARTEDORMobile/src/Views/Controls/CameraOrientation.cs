/*
 * Camera side, with explicit values: Rear is 0 and Front is 1.
 */
namespace GARTEDOR.Mobile.Views.Controls
{
    public enum CameraOrientation
    {
        Rear = 0,
        Front = 1,
    }
}
