// Stand-in for Plugin.Media, which no registry serves here: the phone's camera. It "takes" the image
// file that QUADETOR_CAMERA names and stores it under Directory/Name in the device's data folder;
// with no such file the phone has no camera.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static DeviceCamera Current { get; } = new DeviceCamera();
    }

    public class DeviceCamera
    {
        static string Picture => Environment.GetEnvironmentVariable("QUADETOR_CAMERA") ?? "";

        public bool IsCameraAvailable => File.Exists(Picture);
        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var folder = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, options.Directory ?? "");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, options.Name ?? "photo.jpg");
            File.Copy(Picture, path, true);
            return Task.FromResult(new MediaFile(path));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) { Path = path; }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }
}
