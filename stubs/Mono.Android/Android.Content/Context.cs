// Stand-in for Android.Content.Context: every context of the one app shares its package, data folder,
// resources and system services, which ActivityThread keeps.
using System.IO;
using Android.App;
using Android.Content.Res;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string ClipboardService = "clipboard";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";

        public virtual string PackageName => ActivityThread.PackageName;

        public virtual PM.PackageManager PackageManager => new PM.PackageManager();

        public virtual Resources Resources => Resources.App;

        /// <summary>The app's private files folder.</summary>
        public virtual Java.IO.File FilesDir
        {
            get
            {
                var path = Path.Combine(ActivityThread.DataDir, "files");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }

        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == LayoutInflaterService ? Android.Views.LayoutInflater.From(this) : ActivityThread.GetSystemService(name) ?? ActivityThread.GetPhoneService(name);

        /// <summary>
        /// Any context starts the activity directly here, with none of the NewTask flag check
        /// Android applies when a non-activity context starts one.
        /// </summary>
        public virtual void StartActivity(Intent intent) => ActivityThread.StartActivity(this, intent);
    }

    public partial class ContextWrapper : Context
    {
    }
}
