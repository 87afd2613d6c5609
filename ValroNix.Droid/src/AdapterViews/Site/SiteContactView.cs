/*
 * A list row for one site contact. The constructor inflates the SiteAdapterSiteContactItem layout
 * and stores the view model. It then binds the contact type, name and primary phone, already
 * formatted by the view model, one-way into three text views.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;

using ValroNix.MobileCore.ViewModels.Sites;

using ReactiveUI;

namespace ValroNix.Droid.AdapterViews.Site
{
    public class SiteContactView : AdapterViewBase<SiteContactViewModel>
    {
        TextView Contact_Type { get; set; }
        TextView Contact_Name { get; set; }
        TextView Contact_Phone { get; set; }

        public SiteContactView(SiteContactViewModel viewModel, Context ctx, ViewGroup parent) : base(ctx, Resource.Layout.SiteAdapterSiteContactItem, parent, false)
        {
            ViewModel = viewModel;

            // Each binding is added to ControlBindings.Value, so all three are released when that
            // collection is disposed, rather than each one being tracked on its own.
            this.OneWayBind(ViewModel, vm => vm.ContactTypeFormatted, c => c.Contact_Type.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.NameFormatted, c => c.Contact_Name.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.PrimaryPhoneFormatted, c => c.Contact_Phone.Text).DisposeWith(ControlBindings.Value);
        }
    }
}
