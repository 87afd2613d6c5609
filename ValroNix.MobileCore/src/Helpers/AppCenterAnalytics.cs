/*
 * Sends analytics events to App Center through the IAnalytics interface. Init runs the injected
 * initializer and then copies the SDK's enabled flag into Enabled. Every Log method checks Enabled
 * and sends nothing while it is false, which is its default, so calls made before Init finishes
 * are dropped. Each view method sends one event with a fixed name and the view name under "View
 * Name". LogError, LogEvent and LogPerformance build their own property sets.
 */
using EightBot.BigBang.Interfaces;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;

namespace ValroNix.MobileCore.Helpers
{
    public class AppCenterAnalytics : IAnalytics
    {
        /// <summary>
        /// Required non-null, and run by each Init call before the enabled state is read.
        /// </summary>
        private Action _initializer;
        public bool Enabled
        {
            get; set;
        }
        public AppCenterAnalytics(Action initializer)
        {
            _initializer = initializer ?? throw new ArgumentNullException(nameof(initializer));
        }
        /// <summary>
        /// Because this is async void, callers cannot await it, so Enabled changes only once
        /// IsEnabledAsync completes, some time after Init has returned.
        /// </summary>
        public async void Init()
        {

            _initializer();

            Enabled = await Microsoft.AppCenter.Analytics.Analytics.IsEnabledAsync();
        }

        public async void SetUser(string identifier, Dictionary<string, string> userProperties)
        {

        }

        public void LogViewLoaded(string name)
        {
			if (Enabled)
			{

				string eventType = "View Loaded";
				var values = new Dictionary<string, string> { { "View Name", name } };
				Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventType, values);
			}
        }
        public void LogViewUnloaded(string name)
        {
			if (Enabled)
			{

				string eventType = "View Unloaded";
				var values = new Dictionary<string, string> { { "View Name", name } };
				Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventType, values);
			}
        }
        public void LogViewDisplayed(string name)
        {
			if (Enabled)
			{
				string eventType = "View Displayed";
				var values = new Dictionary<string, string> { { "View Name", name } };

				Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventType, values);
			}
        }
        public void LogViewHidden(string name)
        {
			if (Enabled)
			{

				// Hidden views are reported under the event name "View Removed".
				string eventType = "View Removed";
				var values = new Dictionary<string, string> { { "View Name", name } };
				Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventType, values);
			}
        }
        public void LogError(string name, string title, string message)
        {
			if (Enabled)
			{
				string eventType = "User Error";
				var values = new Dictionary<string, string> { { "View", name }, { "Error Title", title },
                {
                    "Error Message",
                    message
                } };
				Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventType, values);
			}
        }
        public void LogEvent(string name, string category, string eventName, string eventData)
        {
			if (Enabled)
			{

				// The caller's name becomes the event name itself, and the category, event name
				// and data are sent as its properties.
				string eventType = name;
				var values = new Dictionary<string, string> { { "Category", category },
                { "Event Name", eventName},
                {
                    "Event Data",
                    eventData
                } };
				Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventType, values);
			}
        }

		public void LogPerformance(string category, TimeSpan performanceCounter, Dictionary<string, string> values = null)
		{
            if(values == null)
                values = new Dictionary<string, string>();

			// Duration is added to the caller's dictionary even when Enabled is false; the cast
			// truncates, so 1234.9 ms is sent as "1234".
			values["Duration"] = ((long)performanceCounter.TotalMilliseconds).ToString();


			if (Enabled)
			{
				Microsoft.AppCenter.Analytics.Analytics.TrackEvent($"Performance - {category}", values);
			}
		}
	}
}
