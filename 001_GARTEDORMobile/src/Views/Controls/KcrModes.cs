/*
 * Declares the two KcrModes values, Capture and Crop, numbered 0 and 1.
 */
namespace GARTEDOR.Mobile.Views.Controls
{
    public enum KcrModes
    {
        Capture,
        Crop
    }
}
