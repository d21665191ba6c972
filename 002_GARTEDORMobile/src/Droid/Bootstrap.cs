/*
 * Constructing Bootstrap calls the static Initialize method of seven service and renderer types in
 * a fixed order, from device info through the web view renderer.
 */
using GARTEDOR.Mobile.Renderers;
using GARTEDOR.Mobile.Services;

namespace GARTEDOR.Mobile.Droid
{
    public class Bootstrap
    {
        public Bootstrap()
        {
            DeviceInfo.Initialize();
            Settings.Initialize();
            DialogService.Initialize();
            CalendarService.Initialize();
            MediaPickerService.Initialize();
            NoRotationPageRenderer.Initialize();
            AndroidWebViewRenderer.Initialize();
        }
    }
}
