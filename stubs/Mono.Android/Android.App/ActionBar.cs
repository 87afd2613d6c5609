// Stand-in for Android.App.ActionBar: the activity's title bar (its title is the activity's), the home/up
// button, its custom view and its navigation tabs, which raise their selection events when picked.
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.App
{
    public enum ActionBarNavigationMode
    {
        Standard = 0,
        List = 1,
        Tabs = 2
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Activity _activity;
        readonly List<Tab> _tabs = new List<Tab>();
        Tab _selected;

        internal ActionBar(Activity activity)
        {
            _activity = activity;
        }

        public string Title
        {
            get => _activity.Title;
            set => _activity.Title = value;
        }

        public bool DisplayHomeAsUp { get; private set; }

        public bool HomeButtonEnabled { get; private set; }

        public ActionBarNavigationMode NavigationMode { get; set; }

        public int TabCount => _tabs.Count;

        public IReadOnlyList<Tab> Tabs => _tabs;

        public Tab SelectedTab => _selected;

        public int SelectedNavigationIndex => _selected?.Position ?? -1;

        public View CustomView { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUp = showHomeAsUp;

        public void SetHomeButtonEnabled(bool enabled) => HomeButtonEnabled = enabled;

        /// <summary>
        /// Inflates with no parent view, so the root's layout attributes are dropped; Android
        /// inflates the layout against the bar's own container.
        /// </summary>
        public void SetCustomView(int resId) => CustomView = _activity.LayoutInflater.Inflate(resId, null);

        public Tab NewTab() => new Tab(this);

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        /// <summary>The first tab added is selected, as on Android.</summary>
        public void AddTab(Tab tab) => AddTab(tab, _tabs.Count == 0);

        public void AddTab(Tab tab, bool setSelected)
        {
            _tabs.Add(tab);
            if (setSelected)
            {
                SelectTab(tab);
            }
        }

        public void RemoveAllTabs()
        {
            _tabs.Clear();
            _selected = null;
        }

        public void SetSelectedNavigationItem(int position) => SelectTab(GetTabAt(position));

        /// <summary>
        /// This stub selects a tab and raises its events whatever NavigationMode holds, and a null
        /// tab does nothing; on Android, outside tab mode, selecting a tab only records its
        /// position and raises no events.
        /// </summary>
        public void SelectTab(Tab tab)
        {
            if (tab == null)
            {
                return;
            }
            if (tab == _selected)
            {
                tab.RaiseReselected();
                return;
            }
            var previous = _selected;
            _selected = tab;
            previous?.RaiseUnselected();
            tab.RaiseSelected();
        }

        public class Tab : Java.Lang.Object
        {
            readonly ActionBar _bar;

            internal Tab(ActionBar bar)
            {
                _bar = bar;
            }

            public Tab()
            {
            }

            public string Text { get; set; }

            public Drawable Icon { get; private set; }

            public View CustomView { get; private set; }

            public int Position => _bar?._tabs.IndexOf(this) ?? -1;

            public event EventHandler<TabEventArgs> TabSelected;

            public event EventHandler<TabEventArgs> TabUnselected;

            public event EventHandler<TabEventArgs> TabReselected;

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }

            public Tab SetIcon(Drawable icon)
            {
                Icon = icon;
                return this;
            }

            public Tab SetCustomView(View view)
            {
                CustomView = view;
                return this;
            }

            public void Select() => _bar?.SelectTab(this);

            internal void RaiseSelected() => TabSelected?.Invoke(this, new TabEventArgs());

            internal void RaiseUnselected() => TabUnselected?.Invoke(this, new TabEventArgs());

            internal void RaiseReselected() => TabReselected?.Invoke(this, new TabEventArgs());
        }

        public class TabEventArgs : EventArgs
        {
        }
    }
}
