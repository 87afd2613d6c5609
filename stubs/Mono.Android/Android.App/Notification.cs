// Stand-in for Android's notifications and background components: NotificationManager keeps the
// notifications the app posts (by id, a later one replacing an earlier one), a PendingIntent starts
// its activity when sent (as a tap on the notification does), and the Service and BroadcastReceiver
// bases with the attributes that name them in the manifest.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 16
    }

    public class Notification : Java.Lang.Object
    {
        public Notification(int icon, string tickerText)
        {
            Icon = icon;
            TickerText = tickerText;
        }

        public int Icon { get; }

        public string TickerText { get; }

        public NotificationFlags Flags { get; set; }

        public string ContentTitle { get; private set; }

        public string ContentText { get; private set; }

        public PendingIntent ContentIntent { get; private set; }

        public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
        {
            ContentTitle = contentTitle;
            ContentText = contentText;
            ContentIntent = contentIntent;
        }

        public override string ToString() => $"{ContentTitle}: {ContentText}";
    }

    /// <summary>The phone's notification shade (ActivityThread.Notifications).</summary>
    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<int, Notification> _posted = new Dictionary<int, Notification>();

        internal NotificationManager()
        {
        }

        /// <summary>The notifications shown, by id.</summary>
        public IReadOnlyDictionary<int, Notification> Posted => _posted;

        public void Notify(int id, Notification notification) => _posted[id] = notification;
    }

    [Flags]
    public enum PendingIntentFlags
    {
    }

    /// <summary>An intent the phone sends later for the app.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Context _context;
        readonly Intent _intent;

        PendingIntent(Context context, Intent intent)
        {
            _context = context;
            _intent = intent;
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(context, intent);

        /// <summary>Starts the activity, as a tap on the notification does.</summary>
        public void Send() => ActivityThread.StartActivity(_context, _intent);
    }

    /// <summary>A component that works without a screen.</summary>
    public abstract class Service : ContextWrapper
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }
}

namespace Android.Content
{
    /// <summary>Hears the broadcasts its intent filters name.</summary>
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        /// <summary>The permission a sender must hold.</summary>
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }
    }
}
