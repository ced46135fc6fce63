// Stands in for Xamarin.Essentials.DeviceInfo, DevicePlatform and DeviceType: the stand-in
// device is a virtual Android 11 device running on this host.
using System;

namespace Xamarin.Essentials
{
    public enum DeviceType
    {
        Unknown = 0,
        Physical = 1,
        Virtual = 2
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name);
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => name == null ? 0 : name.GetHashCode();
        public override string ToString() => name ?? string.Empty;
    }

    /// <summary>
    /// Every value here is fixed, unlike the library, which reads them from the device; only Name
    /// comes from this host's machine name.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Model => "CareWorker Host";
        public static string Manufacturer => "Stand-in";
        public static string Name => Environment.MachineName;
        public static string VersionString => "11";
        public static Version Version => new Version(11, 0);
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceType DeviceType => DeviceType.Virtual;
    }
}
