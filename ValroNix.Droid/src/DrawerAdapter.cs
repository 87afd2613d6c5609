/*
 * Binds DrawerItem objects to rows of the View_DrawerItem layout for a navigation drawer list. It
 * also reports each row's enabled state so the list treats disabled entries as not selectable.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Adapters;

namespace ValroNix.Droid
{
    public class DrawerAdapter : AdapterBase<DrawerItem>
    {
        public DrawerAdapter(Activity context, IList<DrawerItem> tasks)
            : base(context, tasks, Resource.Layout.View_DrawerItem)
        {
        }

        public override View SetupCellInterface(DrawerItem item, View view)
        {
            // An Icon of 0 means no drawable was resolved, so the ImageView keeps whatever image
            // it already shows.
            if (item.Icon > 0)
            {
                view.FindViewById<ImageView>(Resource.Id.iv_menu).SetImageResource(item.Icon);
            }

            view.FindViewById<TextView>(Resource.Id.tv_menu).SetTextColor(item.Enabled ? Color.White  : Color.Gray);
            view.FindViewById<TextView>(Resource.Id.tv_menu).SetText(item.Title, TextView.BufferType.Normal);
            // The icon is dimmed to half opacity on every row, whether or not the item is enabled.
            view.FindViewById<ImageView>(Resource.Id.iv_menu).Alpha = 0.5f;

            return view;
        }

        public override bool AreAllItemsEnabled()
        {
            // Returning false makes the list ask IsEnabled for each row instead of treating every
            // row as clickable.
            return false;
        }

        public override bool IsEnabled(int position)
        {
            // An empty list answers false before any indexing; otherwise the row's own Enabled
            // flag decides.
            return !_list.Any() ? false : _list[position].Enabled;
        }
    }
}
