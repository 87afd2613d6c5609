using Android.Views;
using AndroidX.ViewPager.Widget;
using ValroNix.Core.Controls;

namespace ValroNix.Droid.Adapters
{
    /// <summary>
    /// Wraps the carousel's own pager adapter: the pages stay as they are, and each gets its page's
    /// title for the tab strip.
    /// </summary>
    public class ComparePagerAdapter : PagerAdapter
    {
        private readonly CompareViewPage _page;
        private readonly PagerAdapter _inner;

        public ComparePagerAdapter(CompareViewPage page, PagerAdapter inner)
        {
            _page = page;
            _inner = inner;
        }

        public override int Count => _inner.Count;

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => _inner.IsViewFromObject(view, @object);

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position) => new Java.Lang.String(_page.Children[position].Title);
    }
}
