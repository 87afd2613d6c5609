// Stand-in for the AndroidX pieces 002 calls (Xamarin.AndroidX.Core, .ViewPager, .AppCompat), kept with
// the platform stand-in they are written on.
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace AndroidX.Core.Content
{
    /// <summary>
    /// GetDrawable goes straight to the context's resources, whereas the real ContextCompat asks
    /// the context itself on newer Android, so the drawable is themed by it.
    /// </summary>
    public static class ContextCompat
    {
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
    }

    public class ViewPager : ViewGroup
    {
        public ViewPager(Context context) : base(context)
        {
        }

        /// <summary>
        /// The adapter is only stored here: this ViewPager never builds pages from it. The real one
        /// fills and swipes its pages through the adapter.
        /// </summary>
        public PagerAdapter Adapter { get; set; }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams() : base(MatchParent, MatchParent)
            {
            }

            public GravityFlags Gravity { get; set; }
        }
    }

    /// <summary>Page titles above a ViewPager: the previous, current and next title views.</summary>
    public class PagerTabStrip : ViewGroup
    {
        public PagerTabStrip(Context context) : base(context)
        {
            // These three text views never get any text. The real strip fills them from the pager
            // adapter's page titles.
            for (var i = 0; i < 3; i++)
            {
                AddView(new TextView(context));
            }
        }

        public int TabIndicatorColorResource { get; private set; }

        public void SetTextColor(Color color)
        {
            for (var i = 0; i < ChildCount; i++)
            {
                ((TextView)GetChildAt(i)).SetTextColor(color);
            }
        }

        public void SetTabIndicatorColorResource(int resId) => TabIndicatorColorResource = resId;
    }
}
