/*
 * Renders one account as a list cell by binding its name, cell phone and email address one way
 * into three text views of the user layout.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels;
using ReactiveUI;

namespace ValroNix.Droid.AdapterViews.Projects
{
    public class RentarelUserView
        : AdapterViewBase<Account>
    {
        TextView RENTARELUser_Name { get; set; }
        TextView RENTARELUser_Email { get; set; }
        TextView RENTARELUser_Phone { get; set; }

        public RentarelUserView(Account viewModel,
                    Context ctx, ViewGroup parent)
            : base(ctx, Resource.Layout.View_Projects_RentarelUser, parent, false, true)
        {
            ViewModel = viewModel;

            // Phone is bound before email, unlike the field order above; this has no effect
            // because each binding targets its own text view.
            this.OneWayBind(ViewModel, vm => vm.Name, c => c.RENTARELUser_Name.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.CellPhone, c => c.RENTARELUser_Phone.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.EmailAddress, c => c.RENTARELUser_Email.Text).DisposeWith(ControlBindings.Value);

        }
    }
}
