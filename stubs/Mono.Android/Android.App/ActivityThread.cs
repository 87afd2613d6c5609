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
    public static partial class ActivityThread
    {
        static readonly List<Activity> _activities = new List<Activity>();
        static readonly ClipboardManager _clipboard = new ClipboardManager();
        static readonly ActivityManager _activityManager = new ActivityManager();
        static readonly Dictionary<Intent, (Activity Caller, int RequestCode)> _waitingForResult = new Dictionary<Intent, (Activity, int)>();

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

        public static void StartActivity(Context from, Intent intent) => Start(intent, null, -1);

        /// <summary>Starts the activity; when it finishes, the caller hears its result in OnActivityResult.</summary>
        public static void StartActivityForResult(Activity caller, Intent intent, int requestCode) => Start(intent, caller, requestCode);

        /// <summary>
        /// Starts the intent's activity on top of the stack. ClearTask (with NewTask) first finishes every activity;
        /// ClearTop finishes those above a running instance of the same class, which then hears the intent.
        /// An intent that names no activity of the app leaves it (SentIntents); the host may answer one that
        /// wants a result with DeliverResult.
        /// </summary>
        static void Start(Intent intent, Activity caller, int requestCode)
        {
            if (intent.Component == null)
            {
                SentIntents.Add(intent);
                if (caller != null)
                {
                    _waitingForResult[intent] = (caller, requestCode);
                }
                return;
            }
            if (intent.Flags.HasFlag(ActivityFlags.ClearTask))
            {
                foreach (var old in _activities.ToList())
                {
                    old.IsFinishing = true;
                }
            }
            else if (intent.Flags.HasFlag(ActivityFlags.ClearTop))
            {
                var running = _activities.LastOrDefault(a => a.GetType() == intent.Component);
                if (running != null)
                {
                    foreach (var above in _activities.Skip(_activities.IndexOf(running) + 1).Reverse().ToList())
                    {
                        above.Finish();
                    }
                    running.Intent = intent;
                    running.PerformNewIntent(intent);
                    return;
                }
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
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
            foreach (var cleared in _activities.Where(a => a.IsFinishing).ToList())
            {
                _activities.Remove(cleared);
                if (cleared == previous)
                {
                    cleared.PerformDestroy();
                    Notify(c => c.OnActivityDestroyed(cleared));
                }
                else
                {
                    Destroy(cleared);
                }
            }
        }

        /// <summary>For the host: the outside app that took a sent intent gives back its result.</summary>
        public static bool DeliverResult(Intent sent, Result resultCode, Intent data)
        {
            if (!_waitingForResult.TryGetValue(sent, out var waiting))
            {
                return false;
            }
            _waitingForResult.Remove(sent);
            waiting.Caller.DispatchActivityResult(waiting.RequestCode, resultCode, data);
            return true;
        }

        /// <summary>Sent intents whose sender waits for a result.</summary>
        public static IEnumerable<Intent> WaitingForResult => _waitingForResult.Keys;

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
            activity.IsFinishing = true;
            var wasTop = activity == TopActivity;
            if (wasTop)
            {
                Pause(activity);
            }
            _activities.Remove(activity);
            if (activity.Caller != null && _activities.Contains(activity.Caller))
            {
                activity.Caller.DispatchActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            }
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

        static void Destroy(Activity activity)
        {
            activity.PerformDestroy();
            Notify(c => c.OnActivityDestroyed(activity));
        }

        internal static Java.Lang.Object GetSystemService(string name) =>
            name == Context.ClipboardService ? _clipboard :
            name == Context.ActivityService ? _activityManager :
            name == Context.InputMethodService ? (Java.Lang.Object)Keyboard : null;

        /// <summary>The phone's on-screen keyboard.</summary>
        public static Android.Views.InputMethods.InputMethodManager Keyboard { get; } = new Android.Views.InputMethods.InputMethodManager();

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
