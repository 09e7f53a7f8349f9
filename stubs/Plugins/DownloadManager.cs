// Stand-in for Plugin.DownloadManager, which no registry serves here: the phone's download manager.
// It downloads for real, over HTTP, into Downloads/ of the device's data folder.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Plugin.DownloadManager.Abstractions;

namespace Plugin.DownloadManager
{
    public static class CrossDownloadManager
    {
        public static DeviceDownloadManager Current { get; } = new DeviceDownloadManager();
    }

    public class DeviceDownloadManager
    {
        class DownloadFile : IDownloadFile
        {
            public string Url;
            public readonly CancellationTokenSource Abort = new CancellationTokenSource();
            volatile int status;
            public DownloadFileStatus Status { get => (DownloadFileStatus)status; set => status = (int)value; }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IDownloadFile CreateDownloadFile(string url) => new DownloadFile { Url = url };

        /// <summary>
        /// mobileNetworkAllowed is ignored in this stub, so the download goes over any network; the
        /// plugin on Android keeps it to Wi-Fi when the flag is false.
        /// </summary>
        public void Start(IDownloadFile file, bool mobileNetworkAllowed)
        {
            var download = (DownloadFile)file;
            download.Status = DownloadFileStatus.PENDING;
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, file));
            Task.Run(async () =>
            {
                try
                {
                    download.Status = DownloadFileStatus.RUNNING;
                    var folder = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "Downloads");
                    Directory.CreateDirectory(folder);
                    using (var client = new HttpClient())
                    {
                        var response = await client.GetAsync(new Uri(download.Url), download.Abort.Token).ConfigureAwait(false);
                        response.EnsureSuccessStatusCode();
                        var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        // The file name here is the address's last path segment in a fixed
                        // Downloads folder; the plugin asks its PathNameForDownloadedFile delegate
                        // instead.
                        File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(new Uri(download.Url).LocalPath)), bytes);
                    }
                    download.Status = DownloadFileStatus.COMPLETED;
                }
                catch (Exception)
                {
                    download.Status = download.Abort.IsCancellationRequested ? DownloadFileStatus.CANCELED : DownloadFileStatus.FAILED;
                }
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, file));
            });
        }

        public void Abort(IDownloadFile file)
        {
            (file as DownloadFile)?.Abort.Cancel();
        }
    }
}

namespace Plugin.DownloadManager.Abstractions
{
    public enum DownloadFileStatus
    {
        INITIALIZED,
        PENDING,
        RUNNING,
        PAUSED,
        COMPLETED,
        CANCELED,
        FAILED
    }

    public interface IDownloadFile
    {
        DownloadFileStatus Status { get; }
    }
}
