// Stand-in for Plugin.Connectivity, which no registry serves here: whether this machine has a network
// interface up, unless the device has switched its network off.
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static DeviceConnectivity Current { get; } = new DeviceConnectivity();
    }

    public class DeviceConnectivity
    {
        /// <summary>The device's switch: true while its network is off.</summary>
        public bool SwitchedOff { get; set; }

        public bool IsConnected => !SwitchedOff
            && NetworkInterface.GetAllNetworkInterfaces().Any(i => i.OperationalStatus == OperationalStatus.Up);
    }
}
