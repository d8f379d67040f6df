/*
 * Exposes the device platform and operating system version from Xamarin.Essentials DeviceInfo as
 * strings.
 */
using System;
using Xamarin.Essentials;

namespace FenriNix.Shims
{
    public class DeviceInfoShim : IDeviceInfoShim
    {
        public string Platform => DeviceInfo.Platform.ToString();

        public string Version => DeviceInfo.Version.ToString();
    }
}
