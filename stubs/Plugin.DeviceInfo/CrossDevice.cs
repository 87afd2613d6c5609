// Stand-in for the device-info plugin (Plugin.DeviceInfo), which the package registry does not
// serve. It reads the running process: the entry app's version and the host's operating system.
using System;
using System.Reflection;

namespace Plugin.DeviceInfo
{
    public static class CrossDevice
    {
        public static IApp App { get; } = new ProcessApp();
        public static IDevice Device { get; } = new HostDevice();
    }

    public interface IApp
    {
        string Version { get; }
    }

    public interface IDevice
    {
        string OperatingSystem { get; }
        int ScreenHeight { get; }
    }

    class ProcessApp : IApp
    {
        public string Version => HostDevice.HostAppVersion ?? (Assembly.GetEntryAssembly() ?? typeof(ProcessApp).Assembly).GetName().Version?.ToString();
    }

    /// <summary>
    /// ScreenHeight is whatever the host that plays the phone sets; 0 until then.
    /// </summary>
    public class HostDevice : IDevice
    {
        public static int HostScreenHeight { get; set; }

        /// <summary>The installed app's version (its manifest's versionName), when a host that plays the phone sets it.</summary>
        public static string HostAppVersion { get; set; }

        public string OperatingSystem => Environment.OSVersion.VersionString;

        public int ScreenHeight => HostScreenHeight;
    }
}
