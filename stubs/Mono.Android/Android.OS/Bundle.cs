// Stand-in for Android.OS.Bundle and Build: a bag of named values (fragment arguments, intent extras) and
// the platform version.
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>Named values. Saved instance state: this device never saves any, so activities get null.</summary>
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => _values.Keys;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        /// <summary>
        /// An int or bool put here comes back as a Java.Lang.String of its text, while Android's
        /// Get gives a Java.Lang.Integer or Java.Lang.Boolean.
        /// </summary>
        public Java.Lang.Object Get(string key) => _values.TryGetValue(key, out var value)
            ? value as Java.Lang.Object ?? new Java.Lang.String(value?.ToString()) : null;

        public void PutInt(string key, int value) => _values[key] = value;

        public int GetInt(string key) => GetInt(key, 0);

        public int GetInt(string key, int defaultValue) => _values.TryGetValue(key, out var value) && value is int i ? i : defaultValue;

        public void PutIntArray(string key, int[] value) => _values[key] = value;

        public int[] GetIntArray(string key) => _values.TryGetValue(key, out var value) ? value as int[] : null;

        public void PutBoolean(string key, bool value) => _values[key] = value;

        public bool GetBoolean(string key, bool defaultValue = false) => _values.TryGetValue(key, out var value) && value is bool b ? b : defaultValue;

        public void PutString(string key, string value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value as string : null;

        internal void Put(string key, object value) => _values[key] = value;

        internal object Raw(string key) => _values.TryGetValue(key, out var value) ? value : null;
    }

    public enum BuildVersionCodes
    {
        N = 24,
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device plays an Android 9 phone.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}
