/*
 * Implements IDeviceInfo with every property getter throwing NotSupportedException, so screen
 * size, device identity, camera and simulator queries all fail when read.
 */
using System;

namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockDeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// These properties are getter-only, and reading any of them throws; there is no fallback
        /// value such as zero, null or false.
        /// </summary>
        public int ScreenHeight { get => throw new NotSupportedException(); }
        public int ScreenWidth { get => throw new NotSupportedException(); }
        public string DeviceId { get => throw new NotSupportedException(); }
        public string Manufacturer { get => throw new NotSupportedException(); }
        public string Model { get => throw new NotSupportedException(); }
        public string OperatingSystem { get => throw new NotSupportedException(); }
        public bool IsFrontCameraAvailable { get => throw new NotSupportedException(); }
        public bool IsRearCameraAvailable { get => throw new NotSupportedException(); }
        public bool IsSimulator { get => throw new NotSupportedException(); }
    }
}
