/*
 * Renders the header cell of a grouped contact list, showing the group's GroupTitle in a single
 * TextView through a one-way binding, so the cell never writes back to the group.
 */
using Akavache;
using Android;
using Android.Graphics;
using EightBot.BigBang.Droid.AdapterViews;
using Android.Locations;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.Services;
using ValroNix.MobileCore.ViewModels.Contacts;
using ReactiveUI;
using ModernHttpClient;
using Plugin.CurrentActivity;
using Plugin.Permissions.Abstractions;

namespace ValroNix.Droid.AdapterViews.Contacts
{
	public class ContactHeaderView : AdapterViewBase<GroupedContact>
	{
	    private TextView contactList_HeaderCell_Title { get; set; }

	    public ContactHeaderView(GroupedContact viewModel, Android.Content.Context ctx, ViewGroup parent) : base(ctx, Resource.Layout.ContactHeaderView, parent, false, true)
	    {
	        this.ViewModel = viewModel;

	        // The binding is added to ControlBindings.Value, so it is disposed together with the
	        // view's other control bindings.
	        this.OneWayBind(ViewModel, vm => vm.GroupTitle, c => c.contactList_HeaderCell_Title.Text)
	            .DisposeWith(ControlBindings.Value);
	    }
	}
}
