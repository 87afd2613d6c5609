/*
 * Shows one estimate contact as a list row. The contact's formatted name, cell phone, company and
 * contact type are bound one way into four text views, and a fifth view's visibility follows
 * IsPrimary. Every binding and subscription is added to ControlBindings.Value, so they are all
 * disposed together.
 */
using System;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;

namespace ValroNix.Droid.AdapterViews.Estimates
{
    public class ContactView : AdapterViewBase<EstimateContact>
    {
        TextView estimate_ContactName { get; set; }
        TextView estimate_ContactPhoneNumber { get; set; }
        TextView estimate_Contact_Company { get; set; }
        TextView estimate_PrimaryOrNot { get; set; }
        TextView estimate_ContactType { get; set; }

        public ContactView(EstimateContact viewModel, Context ctx, ViewGroup parent)
            : base(ctx, Resource.Layout.AdapterView_Estimate_Contact, parent)
        {

            // ViewModel is assigned before any binding is made, so each binding below reads this
            // contact as soon as it subscribes.
            ViewModel = viewModel;

            // These bindings follow paths through Contact, so a new Contact object on the view
            // model refreshes the text as well.
            this.OneWayBind(ViewModel, vm => vm.Contact.NameFormatted, c => c.estimate_ContactName.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.Contact.CellPhoneFormatted, c => c.estimate_ContactPhoneNumber.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.Contact.CompanyName, c => c.estimate_Contact_Company.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.ContactTypeFormatted, c => c.estimate_ContactType.Text).DisposeWith(ControlBindings.Value);

            // Invisible rather than Gone keeps the marker's space in the layout when the contact
            // is not primary. ObserveOn makes the change on the main thread.
            this.WhenAnyValue(x => x.ViewModel.IsPrimary)
           .ObserveOn(RxApp.MainThreadScheduler)
           .Subscribe(isPrimary => estimate_PrimaryOrNot.Visibility = isPrimary ? ViewStates.Visible : ViewStates.Invisible)
           .DisposeWith(ControlBindings.Value);

        }

    }
}
