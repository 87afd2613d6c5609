// Stand-in for Android.Content.Intent: an action or an activity class, with its type, data, flags and
// extras.
using System;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        ClearTop = 67108864,
        NewTask = 268435456,
        ClearTask = 32768
    }

    public partial class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraCc = "android.intent.extra.CC";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        readonly Bundle _extras = new Bundle();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        /// <summary>
        /// The package context is ignored and the activity class itself is kept, where Android
        /// builds a ComponentName from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; private set; }

        /// <summary>The activity class the intent starts, when it names one.</summary>
        public Type Component { get; }

        public Android.Net.Uri Data { get; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>The extras put on the intent; null when it has none, as on Android.</summary>
        public Bundle Extras => _extras.KeySet().Count == 0 ? null : _extras;

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.GetBoolean(name, defaultValue);

        public int GetIntExtra(string name, int defaultValue) => _extras.GetInt(name, defaultValue);

        public string GetStringExtra(string name) => _extras.GetString(name);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        /// <summary>
        /// Unlike Android, whose SetType clears any data URI already set, this stub keeps Data as
        /// it was.
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, string[] value) => Put(name, value);

        public Intent PutExtra(string name, Java.Lang.ICharSequence value) => Put(name, value);

        Intent Put(string name, object value)
        {
            _extras.Put(name, value);
            return this;
        }

        /// <summary>
        /// Android prints "Intent { act=... }". This stub joins, with spaces, the action's last
        /// dotted segment, the component's class name, the type, the data and each extra as
        /// "LastSegment=value", and skips the empty parts.
        /// </summary>
        public override string ToString()
        {
            var extras = _extras.KeySet().Select(key => key.Split('.').Last() + "=" +
                (_extras.Raw(key) is string[] list ? string.Join(",", list) : _extras.Raw(key)?.ToString()));
            return string.Join(" ", new[] { Action?.Split('.').Last(), Component?.Name, Type, Data?.ToString() }
                .Concat(extras).Where(part => !string.IsNullOrEmpty(part)));
        }
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }
}
