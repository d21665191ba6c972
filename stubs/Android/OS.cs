// Stands in for Android.OS of Mono.Android: bundles of values, and the device (model, OS version).
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public bool IsEmpty => values.Count == 0;

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => values[key] = value;
    }

    public enum BuildVersionCodes
    {
        Tiramisu = 33,
    }

    // The device: a Pixel 7 on Android 13.
    public static class Build
    {
        public static string Manufacturer { get; } = "Google";
        public static string Model { get; } = "Pixel 7";
        public static string Fingerprint { get; } = "google/panther/panther:13/TQ3A.230901.001/10750268:user/release-keys";

        public static class VERSION
        {
            /// <summary>
            /// SdkInt can be set in this stub, while in Mono.Android it is read-only and comes from
            /// the device.
            /// </summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
            public static string Release { get; } = "13";
        }
    }
}
