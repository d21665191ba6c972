// The ids of the app's Android resources (Resources/), as the Android build generates them.
namespace GARTEDOR.Mobile
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int CursorColor = 0x7f020000;
            public const int ic_splash_launcher = 0x7f020001;
        }

        public partial class Id
        {
            public const int textureView = 0x7f050000;
        }

        public partial class Layout
        {
            public const int camera = 0x7f030000;
        }
    }
}
