/*
 * Draws one selectable contact row by binding the contact's name and company and the IsSelected
 * flag one way into the cell's views. A subscription on Contact.IsValid then decides whether the
 * checkbox or the validity image is shown in the same spot. Each binding and subscription goes
 * into ControlBindings, so they are disposed together with the cell.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;


using Android.Provider;
using Android.Content.Res;
using Android.Gms.Maps.Model;
using EightBot.BigBang.Droid.AdapterViews;
using ValroNix.MobileCore.ViewModels.Contacts;
using EightBot.BigBang.Extensions;
using ReactiveUI;
using System.Reactive.Linq;

namespace ValroNix.Droid.AdapterViews.Contacts
{
	public class DeviceSelectableContactView : AdapterViewBase<SelectableContact>
	{
		TextView contact_SelectableContactListCell_ContactName { get; set; }
		TextView contact_SelectableContactListCell_ContactCompany { get; set; }
		CheckBox contact_SelectableContactListCell_IsSelected { get; set; }
		ImageView contact_SelectableContactListCell_IsValid { get; set; }

		public DeviceSelectableContactView(SelectableContact viewModel, Context ctx, ViewGroup parent) : base(ctx, Resource.Layout.SelectableContactListCell, parent, false, true)
		{
			ViewModel = viewModel;
			// Seeds the check state at once. The one-way IsSelected binding below then keeps it in
			// step, but it never writes a tap on the box back to the view model.
			contact_SelectableContactListCell_IsSelected.Checked = viewModel.IsSelected;

			this.OneWayBind(ViewModel, vm => vm.Contact.NameFormatted, c => c.contact_SelectableContactListCell_ContactName.Text).DisposeWith(ControlBindings.Value);
			this.OneWayBind(ViewModel, vm => vm.Contact.CompanyName, c => c.contact_SelectableContactListCell_ContactCompany.Text).DisposeWith(ControlBindings.Value);
			this.OneWayBind(ViewModel, vm => vm.IsSelected, c => c.contact_SelectableContactListCell_IsSelected.Checked).DisposeWith(ControlBindings.Value);
			// The result is marshalled to the main thread because it changes view visibility.
			this.WhenAnyValue(x => x.ViewModel.Contact.IsValid)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(value =>
				{
					// For example, IsValid true shows the checkbox and hides the image, and false
					// does the reverse. Invisible rather than Gone keeps both views' space, so the
					// row layout does not shift.
					if (value)
					{
						contact_SelectableContactListCell_IsSelected.Visibility = ViewStates.Visible;
						contact_SelectableContactListCell_IsValid.Visibility = ViewStates.Invisible;
					}
					else
					{
						contact_SelectableContactListCell_IsSelected.Visibility = ViewStates.Invisible;
						contact_SelectableContactListCell_IsValid.Visibility = ViewStates.Visible;
					}
				}).DisposeWith(ControlBindings.Value);
		}
	}
}
