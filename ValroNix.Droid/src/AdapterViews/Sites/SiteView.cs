/*
 * Renders a read-only site row by inflating the site layout and binding the site's name and
 * address into two text views. It has no click handling or selection state.
 */
using System.Reactive.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Sites;
using ReactiveUI;

namespace ValroNix.Droid.AdapterViews.Sites
{
    public class SiteView : AdapterViewBase<MobileCore.ViewModels.Sites.Site>
    {
        public SiteView(MobileCore.ViewModels.Sites.Site viewModel, Context ctx, ViewGroup parent) : base(ctx, Resource.Layout.listItem_site, parent)
        {
            this.ViewModel = viewModel;

            // Each one-way binding rewrites its TextView whenever the matching view model property
            // changes. Both bindings end when DisposeWithBinding is disposed.
            this.OneWayBind(this.ViewModel,
                    vm => vm.Name,
                    c => c.Site_Name.Text)
                .DisposeWith(DisposeWithBinding);

            this.OneWayBind(this.ViewModel,
                    vm => vm.Address,
                    c => c.Site_Address.Text)
                .DisposeWith(DisposeWithBinding);
        }

        TextView Site_Name { get; set; }
        TextView Site_Address { get; set; }
    }
}
