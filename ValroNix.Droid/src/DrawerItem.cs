/*
 * Builds lists of DrawerItem, the data shown by each drawer row, from one of two inputs. One input
 * is a pair of a string array and a TypedArray of icon resources; the other is the core project's
 * PrimaryNavigationMenuItem models. Items built from arrays are enabled unless their index is
 * listed as disabled.
 */
using System.Collections.Generic;

using System.Linq;

using ValroNix.MobileCore.ViewModels;
using Android.Content;
using Android.Content.Res;

namespace ValroNix.Droid
{
	public class DrawerItem
	{
        public string Title { get; set; }
		public int Icon { get; set; }
        public bool IsBottomStyle { get; set; }
        public int Position { get; set; }
        public bool Enabled { get; set; }
        
        /// <summary>
        /// Pairs titles[i] with icons[i]; an icon slot that is missing or not a resource gives Icon
        /// 0. Position is the array index, and every item is enabled.
        /// </summary>
        public static List<DrawerItem> CreateDrawerItems(string[] titles, TypedArray icons, bool bottomStyle)
		{
			var items = new List<DrawerItem>();

			for (var i = 0; i < titles.Length; i++)
			{
			    items.Add(new DrawerItem { Title = titles[i], Icon = icons.GetResourceId(i, 0), Position = i, IsBottomStyle = bottomStyle, Enabled = true});
			}

			return items;
		}

        public static List<DrawerItem> CreateDrawerItems(string[] titles, TypedArray icons, bool bottomStyle, IEnumerable<int> disabled)
        {
            var items = new List<DrawerItem>();

            for (var i = 0; i < titles.Length; i++)
            {
                items.Add(new DrawerItem { Title = titles[i], Icon = icons.GetResourceId(i, 0), Position = i, IsBottomStyle = bottomStyle, Enabled = true });
            }

            // For example, with three titles and disabled {1, 5}, item 1 is disabled and 5 is
            // skipped because it is past the last index (2).
            foreach (var index in disabled)
            {
                if (index <= items.Count - 1)
                {
                    items[index].Enabled = false;
                }
            }

            return items;
        }

        public static List<DrawerItem> CreateDrawerItems(Context context, IEnumerable<PrimaryNavigationMenuItem> menuItems)
	    {
	        var items = new List<DrawerItem>();

            foreach (var menuItem in menuItems)
            {
                // The icon is looked up by name among the app's drawables and becomes 0 if no
                // drawable has that name. Position comes from the menu item's Index rather than
                // its place in the sequence, and any section after the first gets the bottom
                // style.
                items.Add(new DrawerItem { Title = menuItem.DisplayTitle, Icon = context.Resources.GetIdentifier(menuItem.IconPath.AndroidPath, "drawable", context.PackageName), Position = menuItem.Index, IsBottomStyle = menuItem.SectionIndex > 0, Enabled = menuItem.Enabled});
            }

	        return items;
	    }
    }
}
