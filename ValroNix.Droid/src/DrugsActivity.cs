using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ValroNix.Droid
{
    /// <summary>
    /// The drug-reference app's launcher: hosts its Xamarin.Forms application.
    /// </summary>
    [Activity(MainLauncher = true)]
    public class DrugsActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);
            LoadApplication(new ValroNix.Core.App());
        }
    }
}
