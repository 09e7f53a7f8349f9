// Stand-in for Acr.UserDialogs, which no registry serves here: the members the app calls. The phone's
// dialogs are not rebuilt: DeviceDialogs puts each alert and toast on the device's screen, and an
// alert counts as acknowledged at once.
using System;
using System.Threading;
using System.Threading.Tasks;
using Stubs;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, object maskType = null);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
    }

    public static class UserDialogs
    {
        /// <summary>Set by the platform before the app starts, as the real one is.</summary>
        public static IUserDialogs Instance { get; set; }
    }

    public class DeviceDialogs : IUserDialogs
    {
        sealed class Nothing : IDisposable
        {
            public void Dispose() { }
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            DeviceScreen.Show("alert: " + title + " | " + message + (okText == null ? "" : " [" + okText + "]"));
            return new Nothing();
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, object maskType = null)
        {
            return new Nothing();
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            DeviceScreen.Show("toast: " + title);
            return new Nothing();
        }
    }
}
