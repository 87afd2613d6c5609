// Stand-in for more of Context: the app's cache folders (under the phone's data folder) and the names
// of the print and notification services.
using System.IO;
using Android.App;

namespace Android.Content
{
    public abstract partial class Context
    {
        public const string NotificationService = "notification";
        public const string PrintService = "print";

        public virtual Java.IO.File CacheDir => Folder("cache");

        /// <summary>The app's cache on the phone's shared storage.</summary>
        public virtual Java.IO.File ExternalCacheDir => Folder(Path.Combine("external", "cache"));

        static Java.IO.File Folder(string name)
        {
            var path = Path.Combine(ActivityThread.DataDir, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}
