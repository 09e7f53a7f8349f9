// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes, which no registry serves here: no report
// leaves the device; an error report goes to the device's error output.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine("error report: " + exception.GetType().Name + ": " + exception.Message
                + (properties == null ? "" : " {" + string.Join("; ", properties.Select(p => p.Key + "=" + p.Value)) + "}"));
        }
    }
}
