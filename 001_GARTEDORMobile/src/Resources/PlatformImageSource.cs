/*
 * Maps a slash-separated image path to a platform-specific ImageSource and caches it in a static
 * dictionary with one Lazy per path string. The ImageSource is built on the first Value read and
 * reused afterwards. The bindable PlatforSource property is not used by this cache.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Resources
{
    public class PlatformImageSource : BindableObject
    {
        public ImageSource PlatforSource
        {
            get { return GetValue(PlatformSourceProperty) as ImageSource; }
            set
            {
                if (Equals(PlatforSource, value))
                    return;

                SetValue(PlatformSourceProperty, value);
                OnPropertyChanged(nameof(PlatforSource));
            }
        }

        static readonly BindableProperty PlatformSourceProperty =
            BindableProperty.Create(
                propertyName: nameof(PlatforSource),
                returnType: typeof(ImageSource),
                declaringType: typeof(PlatformImageSource),
                defaultValue: default(ImageSource),
                defaultBindingMode: BindingMode.OneWay);

        static Dictionary<string, Lazy<ImageSource>> _cache = new Dictionary<string, Lazy<ImageSource>>();

        public static Lazy<ImageSource> FromPlatformFile(string file)
        {
            // Keys are case-sensitive, so "Big/Trip.png" and "big/trip.png" get separate entries
            // even though both load the same file on iOS and Android.
            if (!_cache.ContainsKey(file))
            {
                _cache[file] = Device.OnPlatform(
                  iOS: new Lazy<ImageSource>(() => ImageSource.FromFile(file.Replace("/", "_").ToLower())),
                  Android: new Lazy<ImageSource>(() => ImageSource.FromFile(file.Replace("/", "_").ToLower())),
                  WinPhone: new Lazy<ImageSource>(() => ImageSource.FromFile($"Assets/{file}"))
                );
            }

            return _cache[file];
        }
    }
}
