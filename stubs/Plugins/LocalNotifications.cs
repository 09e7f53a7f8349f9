// Stand-in for Plugin.LocalNotifications, which no registry serves here: the device's screen shows
// the notification.
using Stubs;

namespace Plugin.LocalNotifications
{
    public static class CrossLocalNotifications
    {
        public static DeviceNotifications Current { get; } = new DeviceNotifications();
    }

    public class DeviceNotifications
    {
        public void Show(string title, string body, int id = 0) => DeviceScreen.Show("notification: " + title + " | " + body);
    }
}
