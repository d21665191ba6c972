// Stand-in for Xamarin.Essentials Vibration: the device's vibrator, whose last buzz the host can read.
using System;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        /// <summary>How long the device last vibrated.</summary>
        public static TimeSpan LastDuration { get; private set; }

        public static void Vibrate(TimeSpan duration) => LastDuration = duration;
    }
}
