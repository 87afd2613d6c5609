// Stand-in for the phone's screen as the app reads it: the window manager's default display and the
// display metrics. The phone's screen is 1080 by 1920 pixels at a density of 1 (a dp is a pixel, as
// TextView keeps its sizes).
using Android.Graphics;
using Android.Util;

namespace Android.Views
{
    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        internal static readonly Display Phone = new Display();

        Display()
        {
        }

        public void GetSize(Point outSize)
        {
            outSize.X = DisplayMetrics.Phone.WidthPixels;
            outSize.Y = DisplayMetrics.Phone.HeightPixels;
        }

        internal sealed class WindowManager : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay => Phone;
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        internal static readonly DisplayMetrics Phone = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 1 };

        public float Density { get; set; }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }
    }
}

namespace Android.App
{
    public partial class Activity
    {
        static readonly Android.Views.IWindowManager Windows = new Android.Views.Display.WindowManager();

        public Android.Views.IWindowManager WindowManager => Windows;
    }
}
