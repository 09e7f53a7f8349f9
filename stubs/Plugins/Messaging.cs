// Stand-in for Plugin.Messaging, which no registry serves here: the phone's dialer. The call is not
// placed: the device's screen shows the number called.
using Stubs;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static DeviceMessaging Current { get; } = new DeviceMessaging();
    }

    public class DeviceMessaging
    {
        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();
    }

    public class PhoneDialer
    {
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number) => DeviceScreen.Show("call: " + number);
    }
}
