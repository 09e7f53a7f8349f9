// Stand-in for the phone: what a Xamarin.Forms platform project does for the app, and no more. It
// sets the phone idiom and Device.PlatformServices, registers what Xamarin.Forms asks of a platform
// (system resources, and Application.Properties kept in a file of the device's data folder), sets the
// dialogs, then starts the app. The app runs on one main thread with this SynchronizationContext, so
// the phone knows when its async work is done; the pages that come to the top count as rendered and
// get Appearing, those that leave it get Disappearing. The device host (Program.cs) and the tests
// both start the app through it.
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Acr.UserDialogs;
using Newtonsoft.Json;
using quadetor;
using Stubs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public class Phone : SynchronizationContext, IPlatformServices, IDeserializer, ISystemResourcesProvider
    {
        class NoTicker : Ticker
        {
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        /// <summary>The app's isolated storage: the device's data folder.</summary>
        class Store : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly List<Page> shown = new List<Page>();
        Thread main = Thread.CurrentThread;
        int running;

        static Phone()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName, (page, alert) =>
            {
                DeviceScreen.Show("alert: " + alert.Title + " | " + alert.Message + " [" + alert.Cancel + "]");
                alert.SetResult(false);
            });
        }

        public App App { get; private set; }

        static string PropertiesFile => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "Properties.json");

        /// <summary>
        /// Starts the app as a phone's launcher does: the platform's part, then new App() and its start.
        /// </summary>
        public void Start()
        {
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = this;
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
            DependencyService.RegisterSingleton<IDeserializer>(this);
            UserDialogs.Instance = new DeviceDialogs();
            Run(() =>
            {
                App = new App();
                App.SendStart();
            });
        }

        /// <summary>
        /// Runs the action on the main thread, then the work it posts, until no async void method or
        /// Command of the app is still running.
        /// </summary>
        public void Run(Action action)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            main = Thread.CurrentThread;
            try
            {
                Execute(action);
                var deadline = DateTime.UtcNow.AddSeconds(60);
                while ((running > 0 || queue.Count > 0) && DateTime.UtcNow < deadline)
                    if (queue.TryTake(out var next, 100))
                        Execute(next);
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("app error: " + e);
            }
            ShowPages();
        }

        /// <summary>
        /// The pages on screen, from the top of the modal stack (or the main page) down through the
        /// flyout's detail, the navigation page's current page and the current tab.
        /// </summary>
        public List<Page> OnScreen()
        {
            var pages = new List<Page>();
            var modals = App?.NavigationProxy.ModalStack;
            for (Page page = modals?.Count > 0 ? modals[modals.Count - 1] : App?.MainPage; page != null;
                 page = (page as FlyoutPage)?.Detail ?? (page as IPageContainer<Page>)?.CurrentPage)
                pages.Add(page);
            return pages;
        }

        void ShowPages()
        {
            for (bool changed = true; changed;)
            {
                var now = OnScreen();
                foreach (var gone in shown.Where(p => !now.Contains(p)).Reverse().ToList())
                {
                    shown.Remove(gone);
                    gone.SendDisappearing();
                }
                var next = now.FirstOrDefault(p => !shown.Contains(p));
                changed = next != null;
                if (changed)
                {
                    shown.Add(next);
                    next.IsPlatformEnabled = true;
                    next.SendAppearing();
                }
            }
        }

        public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));
        public override void OperationStarted() => Interlocked.Increment(ref running);
        public override void OperationCompleted() => Interlocked.Decrement(ref running);

        public bool IsInvokeRequired => Thread.CurrentThread != main;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => queue.Add(action);
        public Ticker CreateTicker() => new NoTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new Store();
        public void OpenUriAction(Uri uri) => DeviceScreen.Show("open: " + uri);
        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => queue.Add(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }));
        }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = File.Exists(PropertiesFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(PropertiesFile))
                : new Dictionary<string, object>();
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            File.WriteAllText(PropertiesFile, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
