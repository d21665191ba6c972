// Stand-in for Plugin.Media (Xam.Plugin.Media): the device camera's capabilities, set by the host.
namespace Plugin.Media
{
    public class MediaImplementation
    {
        public bool IsCameraAvailable { get; set; } = true;

        public bool IsTakePhotoSupported { get; set; } = true;

        public bool IsPickPhotoSupported { get; set; } = true;
    }

    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }
}
