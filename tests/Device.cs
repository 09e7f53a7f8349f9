using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Plugin.Connectivity;
using quadetor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace quadetor.Tests
{
    /// <summary>
    /// The app on the device stand-in, against its own REST server stand-in started from data.json,
    /// with an empty data folder: each test begins as a fresh install.
    /// </summary>
    public sealed class Device : IDisposable
    {
        readonly WebApplication server = Api.Server.Create(new[] { "--urls", "http://127.0.0.1:0" });
        public readonly string Home = Path.Combine(Path.GetTempPath(), "quadetor-tests", Guid.NewGuid().ToString("N"));
        public readonly string Address;
        public Host.Phone Phone;
        Host.Screen screen;

        /// <summary>The screen the device wrote last.</summary>
        public string Text;

        public Device()
        {
            server.StartAsync().Wait();
            Address = server.Urls.First();
            Environment.SetEnvironmentVariable("QUADETOR_API", Address + "/api/");
            Environment.SetEnvironmentVariable("QUADETOR_HOME", Home);
            Environment.SetEnvironmentVariable("QUADETOR_CAMERA", null);
            App.AzureBackendUrl = Address;
            CrossConnectivity.Current.SwitchedOff = false;
            Start();
        }

        /// <summary>
        /// Starts the app as a new process on the phone would: App's session values are back to their
        /// defaults and only the data folder remains.
        /// </summary>
        public string Start()
        {
            foreach (var value in typeof(App).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.CanWrite))
                value.SetValue(null, null);
            Phone = new Host.Phone();
            screen = new Host.Screen(Phone);
            Phone.Start();
            return Text = screen.Write();
        }

        public string Do(string command) => Text = screen.Do(command);

        public string SignIn(string user, string password)
        {
            Do("type Identifiant = " + user);
            Do("type Mot de passe = " + password);
            return Do("tap CONNEXION");
        }

        /// <summary>
        /// Runs code of the app on its main thread, as the phone runs the app's own calls, and writes
        /// the screen after it.
        /// </summary>
        public string Run(Action action)
        {
            Phone.Run(action);
            return Text = screen.Write();
        }

        public T Page<T>() where T : Xamarin.Forms.Page => Phone.OnScreen().OfType<T>().LastOrDefault();

        public void Dispose()
        {
            server.StopAsync().Wait();
            if (Directory.Exists(Home))
                Directory.Delete(Home, true);
        }
    }
}
