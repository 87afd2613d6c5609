// Stand-in for Android.Content.PM.PackageManager: the installed app's own package, from its manifest.
using Android.App;

namespace Android.Content.PM
{
    public enum PackageInfoFlags
    {
        None = 0
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// Only the app's own package is found and the flags are ignored. Any other name throws,
        /// where Android would also find other installed packages.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            packageName == ActivityThread.PackageName
                ? new PackageInfo { PackageName = packageName, VersionName = ActivityThread.VersionName, LongVersionCode = ActivityThread.VersionCode }
                : throw new NameNotFoundException(packageName);

        public class NameNotFoundException : System.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public long LongVersionCode { get; set; }
    }
}
