// Stand-in for the support library's pager (Android.Support.V4.View.ViewPager with its adapters) and its
// drawer (Android.Support.V4.Widget.DrawerLayout). The pager asks its adapter for every page and shows
// the current one (CurrentItem); changing page raises PageSelected and makes that page's fragment the one
// whose menu and UserVisibleHint count. The drawer shows its drawer view only while it is open.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    using View = Android.Views.View;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        internal event EventHandler Changed;

        public abstract int Count { get; }

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException();

        /// <summary>
        /// An adapter that does not override this gets an empty body here, unlike Android's
        /// PagerAdapter, which throws an UnsupportedOperationException.
        /// </summary>
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual void StartUpdate(ViewGroup container)
        {
        }

        public virtual void FinishUpdate(ViewGroup container)
        {
        }

        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();

        public void NotifyDataSetChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class ViewPager : ViewGroup
    {
        readonly List<Java.Lang.Object> _pages = new List<Java.Lang.Object>();
        PagerAdapter _adapter;
        int _current;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        /// <summary>
        /// This value is only stored: this stub instantiates every page the adapter counts, while
        /// Android's ViewPager keeps just the pages within this many of the current one.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.Changed -= OnChanged;
                    Populate(0);
                }
                _adapter = value;
                _current = 0;
                if (_adapter != null)
                {
                    _adapter.Changed += OnChanged;
                    Populate(_adapter.Count);
                }
            }
        }

        public int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, true);
        }

        /// <summary>The view of the page on show.</summary>
        public View CurrentPageView => _current < _pages.Count
            ? Enumerable.Range(0, ChildCount).Select(GetChildAt).FirstOrDefault(v => _adapter.IsViewFromObject(v, _pages[_current]))
            : null;

        /// <summary>
        /// smoothScroll is ignored, so the page changes at once, where Android's ViewPager would
        /// animate the scroll.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count == 0)
            {
                return;
            }
            item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
            if (item == _current)
            {
                return;
            }
            _current = item;
            _adapter.SetPrimaryItem(this, _current, _pages[_current]);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(_current));
        }

        void OnChanged(object sender, EventArgs e)
        {
            for (var i = _pages.Count - 1; i >= 0; i--)
            {
                if (i >= _adapter.Count || _adapter.GetItemPosition(_pages[i]) == PagerAdapter.PositionNone)
                {
                    Populate(i);
                }
            }
            Populate(_adapter.Count);
        }

        /// <summary>Makes the adapter hold exactly count pages (from the first), then shows the current one.</summary>
        void Populate(int count)
        {
            _adapter.StartUpdate(this);
            while (_pages.Count > count)
            {
                var last = _pages.Count - 1;
                _adapter.DestroyItem(this, last, _pages[last]);
                _pages.RemoveAt(last);
            }
            while (_pages.Count < count)
            {
                _pages.Add(_adapter.InstantiateItem(this, _pages.Count));
            }
            _current = Math.Max(0, Math.Min(_current, count - 1));
            if (count > 0)
            {
                _adapter.SetPrimaryItem(this, _current, _pages[_current]);
            }
            _adapter.FinishUpdate(this);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }
}

namespace Android.Support.V4.App
{
    using Android.Support.V4.View;
    using View = Android.Views.View;

    /// <summary>Pages that are fragments: each is added to the pager (as its container) in the given manager.</summary>
    public abstract class FragmentStatePagerAdapter : PagerAdapter
    {
        readonly FragmentManager _manager;
        FragmentTransaction _transaction;
        Fragment _primary;

        protected FragmentStatePagerAdapter(FragmentManager fm)
        {
            _manager = fm;
        }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var fragment = GetItem(position);
            fragment.SetMenuVisibility(false);
            fragment.UserVisibleHint = false;
            (_transaction ?? (_transaction = _manager.BeginTransaction())).Add(container.Id, fragment);
            return fragment;
        }

        /// <summary>
        /// This only removes the fragment; Android's FragmentStatePagerAdapter also saves the
        /// fragment's instance state here so that a page made again can restore it, which this stub
        /// never does.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) =>
            (_transaction ?? (_transaction = _manager.BeginTransaction())).Remove((Fragment)@object);

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            if (fragment == _primary)
            {
                return;
            }
            if (_primary != null)
            {
                _primary.SetMenuVisibility(false);
                _primary.UserVisibleHint = false;
            }
            fragment?.SetMenuVisibility(true);
            if (fragment != null)
            {
                fragment.UserVisibleHint = true;
            }
            _primary = fragment;
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (_transaction != null)
            {
                var transaction = _transaction;
                _transaction = null;
                transaction.CommitNowAllowingStateLoss();
            }
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    /// <summary>A screen with a drawer: its first child is the content, its second the drawer, shown while open.</summary>
    public class DrawerLayout : ViewGroup
    {
        bool _open;

        public DrawerLayout(Context context) : base(context)
        {
        }

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;

        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

        /// <summary>
        /// The drawer is simply the second child here, whereas Android's DrawerLayout picks drawers
        /// by their layout_gravity.
        /// </summary>
        View Drawer => GetChildAt(1);

        /// <summary>
        /// Both overloads ignore their argument and report one shared open flag, unlike Android,
        /// which checks the given drawer.
        /// </summary>
        public bool IsDrawerOpen(View drawerView) => _open;

        public bool IsDrawerOpen(int gravity) => _open;

        public void OpenDrawer(View drawerView) => SetOpen(true);

        public void OpenDrawer(int gravity) => SetOpen(true);

        public void CloseDrawer(View drawerView) => SetOpen(false);

        public void CloseDrawer(int gravity) => SetOpen(false);

        public void CloseDrawers() => SetOpen(false);

        public override void AddView(View child, int index, LayoutParams layoutParams)
        {
            base.AddView(child, index, layoutParams);
            if (Drawer != null)
            {
                Drawer.Visibility = _open ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Opening and closing only switch the drawer's visibility and raise the event at once;
        /// Android's DrawerLayout slides the drawer and raises DrawerOpened or DrawerClosed after
        /// the motion settles.
        /// </summary>
        void SetOpen(bool open)
        {
            if (_open == open || Drawer == null)
            {
                return;
            }
            _open = open;
            Drawer.Visibility = open ? ViewStates.Visible : ViewStates.Gone;
            if (open)
            {
                DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(Drawer));
            }
            else
            {
                DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(Drawer));
            }
        }

        public class DrawerOpenedEventArgs : EventArgs
        {
            public DrawerOpenedEventArgs(View drawerView)
            {
                DrawerView = drawerView;
            }

            public View DrawerView { get; }
        }

        public class DrawerClosedEventArgs : EventArgs
        {
            public DrawerClosedEventArgs(View drawerView)
            {
                DrawerView = drawerView;
            }

            public View DrawerView { get; }
        }
    }
}

namespace Android
{
    /// <summary>The framework's own resource ids that the app names.</summary>
    public static class Resource
    {
        public static class Id
        {
            /// <summary>The action bar's home (up) button, as a menu item.</summary>
            public const int Home = 16908332;
        }

        public static class Color
        {
            public const int Transparent = 17170445;
        }
    }
}
