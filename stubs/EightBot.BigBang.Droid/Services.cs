// Stand-in for EightBot.BigBang's Android services: the app's version from its package, and the
// analytics sinks App.cs registers (debug output, and a plain Google Analytics tracker that sends nothing).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Android.Content;
using EightBot.BigBang.Interfaces;

namespace EightBot.BigBang.Droid.Services
{
    public class AndroidDeviceInfo : IDeviceInfo
    {
        readonly Context _context;

        public AndroidDeviceInfo(Context context)
        {
            _context = context;
        }

        Android.Content.PM.PackageInfo Package => _context.PackageManager.GetPackageInfo(_context.PackageName, 0);

        public string FormattedApplicationVersionAndBuildNumber => $"{Package.VersionName} ({Package.LongVersionCode})";

        public string ApplicationBuildNumber => Package.LongVersionCode.ToString();
    }
}

namespace EightBot.BigBang.Services
{
    /// <summary>Writes every analytics call to the debug output.</summary>
    public class DebugDiagnosticsAnalytics : IAnalytics
    {
        public void Init() => Debug.WriteLine("Analytics: init");

        public void SetUser(string identifier, Dictionary<string, string> userProperties) => Debug.WriteLine($"Analytics: user {identifier}");

        public void LogViewLoaded(string name) => Debug.WriteLine($"Analytics: view loaded {name}");

        public void LogViewUnloaded(string name) => Debug.WriteLine($"Analytics: view unloaded {name}");

        public void LogViewDisplayed(string name) => Debug.WriteLine($"Analytics: view displayed {name}");

        public void LogViewHidden(string name) => Debug.WriteLine($"Analytics: view hidden {name}");

        public void LogError(string name, string title, string message) => Debug.WriteLine($"Analytics: error {name} {title}: {message}");

        public void LogEvent(string name, string category, string eventName, string eventData) => Debug.WriteLine($"Analytics: event {name} {category} {eventName} {eventData}");

        public void LogPerformance(string category, TimeSpan performanceCounter, Dictionary<string, string> values = null) =>
            Debug.WriteLine($"Analytics: performance {category} {performanceCounter}");
    }
}

namespace EightBot.BigBang.Analytics.Droid
{
    /// <summary>Plain: no analytics service is reachable from this device, so nothing is sent.</summary>
    public class Googlelytics : IAnalytics
    {
        public Googlelytics(Context context, string trackingId)
        {
        }

        public void Init()
        {
        }

        public void SetUser(string identifier, Dictionary<string, string> userProperties)
        {
        }

        public void LogViewLoaded(string name)
        {
        }

        public void LogViewUnloaded(string name)
        {
        }

        public void LogViewDisplayed(string name)
        {
        }

        public void LogViewHidden(string name)
        {
        }

        public void LogError(string name, string title, string message)
        {
        }

        public void LogEvent(string name, string category, string eventName, string eventData)
        {
        }

        public void LogPerformance(string category, TimeSpan performanceCounter, Dictionary<string, string> values = null)
        {
        }
    }
}
