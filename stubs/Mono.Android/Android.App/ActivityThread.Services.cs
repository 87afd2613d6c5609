// Stand-in for more of the phone's system services (printing, notifications), and what the phone keeps
// of them for the host to show: the documents printed and the notifications posted.
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public static partial class ActivityThread
    {
        static readonly Android.Print.PrintManager _printManager = new Android.Print.PrintManager();

        /// <summary>The files the phone's PDF printer wrote, in order.</summary>
        public static List<string> Printed { get; } = new List<string>();

        /// <summary>The phone's notification shade.</summary>
        public static NotificationManager Notifications { get; } = new NotificationManager();

        internal static Java.Lang.Object GetPhoneService(string name) =>
            name == Context.PrintService ? _printManager :
            name == Context.NotificationService ? (Java.Lang.Object)Notifications : null;
    }
}
