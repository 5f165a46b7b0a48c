// Stand-in for Xamarin.Essentials (its netstandard build throws here): the device, described from this machine;
// the platform is Android and the idiom Phone, as the headless platform reports.
using System;
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    public enum DevicePlatform
    {
        Android
    }

    public enum DeviceIdiom
    {
        Phone
    }

    public static class DeviceInfo
    {
        public static string Model => Environment.MachineName;

        public static string Manufacturer => RuntimeInformation.OSDescription;

        public static string VersionString => Environment.OSVersion.Version.ToString();

        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
    }
}
