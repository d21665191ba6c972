// Stands in for Android.Resource of Mono.Android: the ids of the platform's own resources, as the SDK numbers them.
namespace Android
{
    public static class Resource
    {
        public static class Animation
        {
            public const int FadeIn = 0x010a0000;
            public const int FadeOut = 0x010a0001;
        }

        public static class Color
        {
            public const int Transparent = 0x0106000d;
        }
    }
}
