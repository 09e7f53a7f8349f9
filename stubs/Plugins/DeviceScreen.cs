// Stand-in helper, not a package: what the phone shows beside the page (alerts, toasts, notifications,
// calls, addresses opened). The stand-ins in this folder add to it; the device host (stubs/Host)
// writes it under the page it shows, and empties it.
using System.Collections.Generic;

namespace Stubs
{
    public static class DeviceScreen
    {
        static readonly List<string> shown = new List<string>();

        public static void Show(string line)
        {
            lock (shown)
                shown.Add(line);
        }

        public static List<string> Take()
        {
            lock (shown)
            {
                var lines = new List<string>(shown);
                shown.Clear();
                return lines;
            }
        }
    }
}
