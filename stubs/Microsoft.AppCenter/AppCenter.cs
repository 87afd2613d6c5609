// Stand-in for Microsoft.AppCenter (+ Analytics, Crashes, Push), which the package registry does not
// serve: a plain stand-in that sends and keeps nothing. A service counts as enabled once started.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static Type[] _started = new Type[0];

        public static void Start(string appSecret, params Type[] services)
        {
            _started = _started.Union(services ?? new Type[0]).ToArray();
        }

        internal static bool IsStarted(Type service) => _started.Contains(service);
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static Task<bool> IsEnabledAsync() => Task.FromResult(AppCenter.IsStarted(typeof(Analytics)));

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
        }
    }
}

namespace Microsoft.AppCenter.Push
{
    public static class Push
    {
    }
}
