/*
 * Reports whether the Connectivity plugin sees the device as connected to a network.
 */
using Plugin.Connectivity;

namespace quadetor.Models
{
    public static class NetworkCheck
    {
        public static bool IsInternet()
        {
            return CrossConnectivity.Current.IsConnected;
        }
    }
}
