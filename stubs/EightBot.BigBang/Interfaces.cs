// Stand-in for EightBot.BigBang's service interfaces, written from the callers.
using System;
using System.Collections.Generic;

namespace EightBot.BigBang.Interfaces
{
    /// <summary>An analytics sink; the app registers its implementations with Splat's locator.</summary>
    public interface IAnalytics
    {
        void Init();
        void SetUser(string identifier, Dictionary<string, string> userProperties);
        void LogViewLoaded(string name);
        void LogViewUnloaded(string name);
        void LogViewDisplayed(string name);
        void LogViewHidden(string name);
        void LogError(string name, string title, string message);
        void LogEvent(string name, string category, string eventName, string eventData);
        void LogPerformance(string category, TimeSpan performanceCounter, Dictionary<string, string> values = null);
    }

    /// <summary>The platform's application version, registered with Splat's locator.</summary>
    public interface IDeviceInfo
    {
        string FormattedApplicationVersionAndBuildNumber { get; }
        string ApplicationBuildNumber { get; }
    }
}
