// Stand-in for Android.App.ActionBar: the activity's title bar, its custom view and its tabs.
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.App
{
    public class ActionBar : Java.Lang.Object
    {
        readonly Activity _activity;
        readonly List<Tab> _tabs = new List<Tab>();

        internal ActionBar(Activity activity)
        {
            _activity = activity;
        }

        public int TabCount => _tabs.Count;

        public View CustomView { get; private set; }

        public Tab GetTabAt(int index) => _tabs[index];

        public void SetCustomView(int resId) => CustomView = _activity.LayoutInflater.Inflate(resId, null);

        public class Tab : Java.Lang.Object
        {
            public string Text { get; set; }

            public Drawable Icon { get; private set; }

            public View CustomView { get; private set; }

            public event EventHandler<TabEventArgs> TabReselected;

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
        }

        public class TabEventArgs : EventArgs
        {
        }
    }
}
