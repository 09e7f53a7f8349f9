// Stand-in for the parts of Xamarin.Essentials that the app calls: its netstandard build throws
// NotImplementedInReferenceAssemblyException for them. AppInfo is read from the app's assembly,
// DeviceInfo from this machine, Browser hands the address to the device as Device.OpenUri does, and
// the app's data folder is QUADETOR_HOME.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        static Assembly App => Xamarin.Forms.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();

        public static string Name => App.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? App.GetName().Name;
        public static string PackageName => App.GetName().Name;
        public static string VersionString => App.GetName().Version.ToString(3);
        public static string BuildString => App.GetName().Version.Revision.ToString();
    }

    public static class DeviceInfo
    {
        public static string Name => Environment.MachineName;
        public static string Platform => RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "Linux" : Environment.OSVersion.Platform.ToString();
        public static string VersionString => Environment.OSVersion.Version.ToString();
        public static string Manufacturer => RuntimeInformation.OSDescription;
        public static string Model => RuntimeInformation.OSArchitecture.ToString();
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Xamarin.Forms.Device.OpenUri(new Uri(uri));
            return Task.CompletedTask;
        }
    }

    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var home = Environment.GetEnvironmentVariable("QUADETOR_HOME");
                if (string.IsNullOrEmpty(home))
                    home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".quadetor");
                Directory.CreateDirectory(home);
                return home;
            }
        }
    }
}
