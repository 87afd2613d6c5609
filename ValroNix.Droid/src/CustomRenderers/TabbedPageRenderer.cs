/*
 * Gives the action-bar tabs of every TabbedPage a custom layout with a title and an icon, with
 * count badges on Compare and Notifications. The first draw loads the icons and wraps the Compare
 * and Notifications ones in BadgeDrawables; every draw then calls SetTabIcons and re-subscribes to
 * the FeedCountCheck message, which reruns it. OnElementChanged stores the activity and subscribes
 * to CompareItemsChanged to refresh the Compare badge from Core.App.CompareItems. Reselecting a
 * tab is forwarded to the page when it implements IMultiPage.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using ValroNix.Core.Controls.Interfaces;
using ValroNix.Core.Utilities;
using ValroNix.Droid.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ActionBarTabbedPage = Android.App.ActionBar.Tab;
using ActionBar = Android.App.ActionBar;
using Exception = System.Exception;

[assembly: ExportRenderer(typeof(Xamarin.Forms.TabbedPage), typeof(ValroNix.Droid.CustomRenderers.TabbedPageRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
    public class TabbedPageRenderer : TabbedRenderer
    {
        private Android.App.Activity _activity;
        private BadgeDrawable _myNotificationsBadge;
        private BadgeDrawable _myCompareBadge;
        private Drawable _homeIcon;
        private Drawable _compareIcon;
        private Drawable _interactionsIcon;
        private Drawable _pillIdIcon;
        private Drawable _notificationsIcon;
        /// <summary>
        /// Guards the one-time icon and badge loading in DispatchDraw.
        /// </summary>
        private bool _firstTime = true;
        /// <summary>
        /// Taken from Element on the first draw and kept afterwards; OnTabReselected reads it.
        /// </summary>
        private TabbedPage _page;

        public TabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            base.DispatchDraw(canvas);

            if (_firstTime)
            {
                if (_page == null)
                    _page = Element;

                
                _homeIcon = ContextCompat.GetDrawable(Context, Resource.Drawable.action_home);
                _compareIcon = ContextCompat.GetDrawable(Context, Resource.Drawable.action_compare);
                _interactionsIcon = ContextCompat.GetDrawable(Context, Resource.Drawable.action_interactions);
                _pillIdIcon = ContextCompat.GetDrawable(Context, Resource.Drawable.action_pill_id);
                _notificationsIcon = ContextCompat.GetDrawable(Context, Resource.Drawable.action_notifications);

                // Only these two icons are wrapped in badges; the others are shown plain.
                _myCompareBadge = new BadgeDrawable(_compareIcon);
                _myNotificationsBadge = new BadgeDrawable(_notificationsIcon);

                _firstTime = false;
            }

            SetTabIcons();

            // Runs on every draw. The earlier subscription is removed first so repeat calls do not
            // stack handlers.
            MessagingCenter.Unsubscribe<MessageSender>(this, "FeedCountCheck");
            MessagingCenter.Subscribe<MessageSender>(this, "FeedCountCheck",
                (MessageSender sender) =>
                {
	                SetTabIcons();
                });
        }



		protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);

            this._activity = this.Context as Android.App.Activity;

            // Exits until the first draw has created the badge; the Compare tab is found by its
            // text and its badge count set to the number of compare items.
            MessagingCenter.Subscribe<object, string>(this, "CompareItemsChanged", (send, args) =>
            {
                if (_activity?.ActionBar == null || _myCompareBadge==null) return;

                var actionbar = _activity.ActionBar;

                for (int i = 0; i < actionbar.TabCount; i++)
                {
                    var tab = actionbar.GetTabAt(i);

                    if (tab.Text == "Compare")
                    {
                        tab.SetIcon(_myCompareBadge);

                        _myCompareBadge.SetCountAnimated(Core.App.CompareItems.Count);

                        break;
                    }
                }
            });
        }

        private void SetTabIcons()
        {
            if (Element == null) return;

            var actionBar = _activity?.ActionBar;
		    // This runs before the null check below, so a null action bar is skipped here.
		    actionBar?.SetCustomView(Resource.Layout.ActionbarTabLayout);
            // Returns when there is no action bar or it has no tabs yet.
            if (_activity?.ActionBar == null || _activity.ActionBar.TabCount <= 0) return;
         
            // Tab i is paired with child page i by index.
            for (var i = 0; i < Element.Children.Count; i++)
            {
                var tab = actionBar.GetTabAt(i);
                // The first tab that already has a custom view ends the whole pass, so once the
                // tabs are set up later draws stop at the first tab.
                if (tab.CustomView != null)
                {
                    return;
                }

                var widget = Element.Children[i];

                if (widget != null)
                {
                    // Removing before adding keeps exactly one reselect handler per tab across
                    // repeated passes.
                    tab.TabReselected -= this.OnTabReselected;
                    tab.TabReselected += this.OnTabReselected;


                    // A new view is inflated per tab; its text is the child page's Title and the
                    // icon is chosen by that text.
                    var x = _activity.LayoutInflater.Inflate(Resource.Layout.ActionbarTabLayout, null);
                    var tabHeader = x.FindViewById<Android.Widget.TextView>(Resource.Id.tabText);
                    tabHeader.SetText(widget.Title, null);
                    var icon = x.FindViewById<Android.Widget.ImageView>(Resource.Id.badgeIcon);
                    // Titles not listed here get no icon set, so the layout's own image stays.
                    switch (tabHeader.Text)
                    {
                        case "Home":
                            icon.SetImageDrawable(_homeIcon);
                            break;
                        case "Compare":
                            icon.SetImageDrawable(_myCompareBadge);
                            _myCompareBadge.SetCountAnimated(Core.App.CompareItems.Count);
                            break;
                        case "Interactions":
                            icon.SetImageDrawable(_interactionsIcon);
                            break;
                        case "Pill ID":
                            icon.SetImageDrawable(_pillIdIcon);
                            break;
                        case "Notifications":
                            icon.SetImageDrawable(_myNotificationsBadge);
                            tabHeader.SetText("Notifications", null);
                            break;
                    }
                    tab.SetCustomView(x);
                }
            } 
        }

        /// <summary>
        /// Passes the tab's text to the page; nothing happens if the page is not an IMultiPage.
        /// </summary>
        private void OnTabReselected(object sender, ActionBar.TabEventArgs e)
        {
            var tab = sender as ActionBar.Tab;
            var page = _page as IMultiPage;
            if (tab != null && page != null)
            {
                page.PageReselected(tab.Text);
            }
        }

        /// <summary>
        /// The icon and count are applied through RunOnUiThread on the stored activity.
        /// </summary>
        private void SetNotificationBadgeCount(ActionBarTabbedPage tab, int unreadCardCount)
        {
            _activity.RunOnUiThread(() =>
            {
                tab.SetIcon(_myNotificationsBadge);

                _myNotificationsBadge.SetCountAnimated(unreadCardCount);
            });
        }

    }
}
