/*
 * Adds a tab title strip above the pages of a CompareViewPage on Android. OnElementChanged keeps
 * the page and the ViewPager that the base renderer created as its first child. OnAttachedToWindow
 * then wraps the pager's adapter in a ComparePagerAdapter and adds a PagerTabStrip styled from the
 * page's colors and font size. The adapter type check means the strip is injected once, even if
 * the view is attached to the window again.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using ValroNix.Core.Controls;
using ValroNix.Droid.Adapters;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ViewGroup = Android.Views.ViewGroup;

[assembly: ExportRenderer(typeof(ValroNix.Core.Controls.CompareViewPage), typeof(ValroNix.Droid.CustomRenderers.ComparePageCustomRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
	public class ComparePageCustomRenderer : CarouselPageRenderer
    {

        private CompareViewPage _page;
        private ViewPager _viewPager;


        public ComparePageCustomRenderer(Context context) : base(context)
        {
        }


        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Relies on OnElementChanged having set _viewPager; an adapter that is already a
            // ComparePagerAdapter means the strip was added on an earlier attach.
            if (_viewPager.Adapter is ComparePagerAdapter)
                return;
            LoadTabStrip();
        }


        // Inject a custom pager strip
        // source: https://forums.xamarin.com/discussion/47764/carousel-pager-like-titlestrip-on-android
        private void LoadTabStrip()
        {
            // The base renderer's adapter is handed to the wrapper together with the page, and the
            // wrapper becomes the pager's adapter.
            _viewPager.Adapter = new ComparePagerAdapter(_page, _viewPager.Adapter);

            var titleStrip = new PagerTabStrip(Context);

            titleStrip.SetBackgroundColor(_page.TopScrollViewBackgroundColor.ToAndroid());
            titleStrip.SetTextColor(_page.TopScrollViewButtonSelectedColor.ToAndroid());
            titleStrip.SetTabIndicatorColorResource(Resource.Color.bluetext);

            // Only TextView children present in the strip at this point get the page's font size,
            // in sp, and bold.
            for (var i = 0; i < titleStrip.ChildCount; i++)
            {
                if (titleStrip.GetChildAt(i) is TextView child)
                {
                    child.SetTextSize(Android.Util.ComplexUnitType.Sp,
                        (float) _page.TopScrollViewButtonFontSize);
                    child.SetTypeface(child.Typeface, TypefaceStyle.Bold);
                }
            }

            var titleStripLayoutParams = new ViewPager.LayoutParams
            {
                Height = ViewGroup.LayoutParams.WrapContent,
                Width = ViewGroup.LayoutParams.MatchParent
            };
            
            // Keeps any horizontal gravity bits, drops the vertical ones and adds Top, so the
            // strip is laid out at the top of the pager.
            titleStripLayoutParams.Gravity =
                (titleStripLayoutParams.Gravity & GravityFlags.HorizontalGravityMask) | GravityFlags.Top;
            _viewPager.AddView(titleStrip, titleStripLayoutParams);
        }


        protected override void OnElementChanged(ElementChangedEventArgs<CarouselPage> e)
        {
            base.OnElementChanged(e);

            _page = e.NewElement as CompareViewPage;
            if (_page == null)
                return;
            
            _viewPager = this.GetChildAt(0) as ViewPager;
        }
    }
}
