/*
 * Receives Google Cloud Messaging broadcasts and turns incoming messages into notifications. The
 * receiver only declares the SEND permission and the intent filters for receive, registration and
 * retry broadcasts in the app's package category. Its generic base is bound to GcmService, whose
 * overrides handle the callbacks. GcmService stores the registration id when registration
 * succeeds. When a message's extras carry a non-empty "msg" value, it posts a notification that
 * opens MainActivity when tapped.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Gcm.Client;
using System;
using System.Text;
using ValroNix.Droid.Constants;
using ValroNix.Droid.Activities;
using ValroNix.MobileCore;

namespace ValroNix.Droid.BroadcastReceiver
{
    /// <summary>
    /// Only senders holding the SEND permission can deliver to this receiver, and every filter is
    /// limited to the com.valronix.droid category.
    /// </summary>
    [Android.Content.BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    [IntentFilter(new string[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new string[] { "com.valronix.droid" })]
    [IntentFilter(new string[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new string[] { "com.valronix.droid" })]
    [IntentFilter(new string[] { "com.google.android.gcm.intent.RETRY" }, Categories = new string[] { "com.valronix.droid" })]
    public class GoogleCloudMessagingBroadcastReceiver : GcmBroadcastReceiverBase<GcmService>
    {
        public const string TAG = "ValroNixDroid-GoogleCloudMessaging";
        // Sender ids the receiver exposes; it holds the same Identifiers.GooglePlayAppId value
        // that GcmService passes to its base constructor.
        public static string[] SenderIds = { Identifiers.GooglePlayAppId };
    }

    [Service]
    public class GcmService : GcmServiceBase
    {
        /// <summary>
        /// Null until OnRegistered runs; it is static, so other code can read it without a service
        /// instance.
        /// </summary>
        public static string RegistrationID { get; private set; }

        public GcmService() : base(Identifiers.GooglePlayAppId)
        {
            Log.Info(GoogleCloudMessagingBroadcastReceiver.TAG, "GcmService() constructor");
        }

        /// <summary>
        /// Stores the new id both here and in the shared repository's PushNotificationDeviceToken;
        /// each later registration overwrites both.
        /// </summary>
        protected override async void OnRegistered(Context context, string registrationId)
        {
            Log.Verbose(GoogleCloudMessagingBroadcastReceiver.TAG, "GCM Registered: " + registrationId);
            RegistrationID = registrationId;
            ValroNixRepository.Current.PushNotificationDeviceToken = RegistrationID;
        }

        protected override void OnMessage(Context context, Intent intent)
        {
            Log.Info(GoogleCloudMessagingBroadcastReceiver.TAG, "GCM Message Received!");

            var sb = new StringBuilder();

            if (intent != null && intent.Extras != null)
            {
                foreach (var key in intent.Extras.KeySet())
                    sb.AppendLine(key + "=" + intent.Extras.Get(key).ToString());
            }

            // Only the "msg" extra decides the outcome: a message without it, or with an empty
            // value, shows nothing.
            string messageText = intent.Extras.GetString("msg");
            if (!string.IsNullOrEmpty(messageText))
            {
                createNotification("ValroNix Notification", messageText);
                return;
            }
        }

        protected override async void OnError(Context context, string error)
        {
        }

        protected override async void OnUnRegistered(Context context, string error)
        {
        }

        /// <summary>
        /// Builds a notification with the given title and text; tapping it launches MainActivity,
        /// and AutoCancel removes it after the tap.
        /// </summary>
        void createNotification(string title, string desc)
        {
            //Create notification
            var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;

            //Create an intent to show ui
            var uiIntent = new Intent(this, typeof(MainActivity));

            //Create the notification
            //we use the pending intent, passing our ui intent over which will get called
            //when the notification is tapped.
            var notification = new Notification(Resource.Drawable.notification_icon, title);

            //Auto cancel will remove the notification once the user touches it
            notification.Flags = NotificationFlags.AutoCancel;

            // The PendingIntent uses request code 0 and no flags. The fixed notification id 1 used
            // below means each new message replaces the one still shown.
            notification.SetLatestEventInfo(this, title, desc, PendingIntent.GetActivity(this, 0, uiIntent, 0));

            //Show the notification
            notificationManager.Notify(1, notification);
        }
    }

}
