/*
 * Shows one contact as a list cell by pushing the view model's company name, formatted name and
 * formatted cell phone one way into three text views, with every binding added to ControlBindings
 * so they are released together.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using ValroNix.MobileCore.ViewModels.Contacts;
using ReactiveUI;
using Android.Content.PM;
using Android.Provider;
using EightBot.BigBang.Extensions;

namespace ValroNix.Droid.AdapterViews.Contacts
{
    public class ContactView : AdapterViewBase<Contact>
    {
        TextView Contact_Company { get; set; }
        TextView Contact_Name { get; set; }
        TextView Contact_Phone { get; set; }

        public ContactView(Contact viewModel, Context ctx, ViewGroup parent) : base(ctx, Resource.Layout.ContactViewCell, parent, false, true)
		{
			// The view model is assigned before the bindings are made, so they start from this
			// contact.
			ViewModel = viewModel;

            this.OneWayBind(ViewModel, vm => vm.CompanyName, c => c.Contact_Company.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.NameFormatted, c => c.Contact_Name.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.CellPhoneFormatted, c => c.Contact_Phone.Text).DisposeWith(ControlBindings.Value);
        }
    }
}
