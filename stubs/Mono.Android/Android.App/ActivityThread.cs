// Stand-in for the part of Android that runs an app (ActivityThread and the system services): it boots
// the app's Application class from the APK assembly, keeps the activity stack and takes each activity
// through its lifecycle. The host calls Boot, StartActivity and Back, and reads the screen state here:
// the activities, shown dialogs and toasts, the intents that left the app and the app's crashes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public static class ActivityThread
    {
        static readonly List<Activity> _activities = new List<Activity>();
        static readonly ClipboardManager _clipboard = new ClipboardManager();
        static readonly ActivityManager _activityManager = new ActivityManager();

        public static string DataDir { get; private set; }

        public static string PackageName { get; private set; }

        public static string VersionName { get; private set; }

        public static long VersionCode { get; private set; }

        public static IReadOnlyList<Activity> Activities => _activities;

        public static Activity TopActivity => _activities.LastOrDefault();

        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        public static List<string> Toasts { get; } = new List<string>();

        /// <summary>Intents that no activity of the app takes: the apps of the phone would.</summary>
        public static List<Intent> SentIntents { get; } = new List<Intent>();

        public static List<Exception> Crashes { get; } = new List<Exception>();

        /// <summary>
        /// Installs the APK's files under dataDir (HOME, as Android's runtime sets it), reads its manifest
        /// and creates and starts its Application class. Runs on the main looper's thread.
        /// </summary>
        public static Application Boot(Assembly apk, string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(Path.Combine(DataDir, "Documents"));
            Environment.SetEnvironmentVariable("HOME", DataDir);

            var manifest = XDocument.Load(Path.Combine(Path.GetDirectoryName(apk.Location), "AndroidManifest.xml")).Root;
            PackageName = (string)manifest.Attribute("package");
            VersionName = (string)manifest.Attribute(XName.Get("versionName", "http://schemas.android.com/apk/res/android"));
            VersionCode = (long?)manifest.Attribute(XName.Get("versionCode", "http://schemas.android.com/apk/res/android")) ?? 0;

            var type = apk.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null)
                ?? typeof(Application);
            var app = (Application)(type.GetConstructor(new[] { typeof(IntPtr), typeof(JniHandleOwnership) }) != null
                ? Activator.CreateInstance(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
                : Activator.CreateInstance(type));
            Application.Context = app;
            app.OnCreate();
            return app;
        }

        public static void StartActivity(Context from, Intent intent)
        {
            if (intent.Component == null)
            {
                SentIntents.Add(intent);
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            var previous = TopActivity;
            if (previous != null)
            {
                Pause(previous);
            }
            _activities.Add(activity);
            activity.PerformCreate(null);
            Notify(c => c.OnActivityCreated(activity, null));
            Resume(activity);
            if (previous != null)
            {
                Stop(previous);
            }
        }

        /// <summary>The back key: cancels the open dialog, else goes to the top activity.</summary>
        public static void Back()
        {
            var dialog = Dialogs.LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Cancelable)
                {
                    dialog.Cancel();
                }
                return;
            }
            TopActivity?.OnBackPressed();
        }

        /// <summary>The home key: the top activity goes to the background (paused, then stopped).</summary>
        public static void Home()
        {
            if (TopActivity != null)
            {
                Pause(TopActivity);
                Stop(TopActivity);
            }
        }

        internal static void Finish(Activity activity)
        {
            if (!_activities.Contains(activity))
            {
                return;
            }
            var wasTop = activity == TopActivity;
            if (wasTop)
            {
                Pause(activity);
            }
            _activities.Remove(activity);
            if (wasTop && TopActivity != null)
            {
                Resume(TopActivity);
            }
            if (wasTop)
            {
                Stop(activity);
            }
            activity.PerformDestroy();
            Notify(c => c.OnActivityDestroyed(activity));
        }

        internal static Java.Lang.Object GetSystemService(string name) =>
            name == Context.ClipboardService ? _clipboard :
            name == Context.ActivityService ? (Java.Lang.Object)_activityManager : null;

        internal static void ReportCrash(Exception e) => Crashes.Add(e);

        static void Resume(Activity activity)
        {
            activity.PerformStart();
            Notify(c => c.OnActivityStarted(activity));
            activity.PerformResume();
            Notify(c => c.OnActivityResumed(activity));
        }

        static void Pause(Activity activity)
        {
            activity.PerformPause();
            Notify(c => c.OnActivityPaused(activity));
        }

        static void Stop(Activity activity)
        {
            activity.PerformStop();
            Notify(c => c.OnActivityStopped(activity));
        }

        static void Notify(Action<Application.IActivityLifecycleCallbacks> call)
        {
            if (Application.Context is Application app)
            {
                foreach (var callback in app.LifecycleCallbacks.ToList())
                {
                    call(callback);
                }
            }
        }
    }
}
