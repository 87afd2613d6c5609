/*
 * Inflates the accounting home cell layout and keeps it in step with an AccountingHomeItem,
 * showing Name in the title, Detail in the details and Enabled on both views.
 */
using Android.Content;
using Android.Views;
using EightBot.BigBang.Droid.AdapterViews;
using ValroNix.MobileCore.ViewModels.Accounting;
using ReactiveUI;
using Android.Widget;

namespace ValroNix.Droid.AdapterViews.Accounting
{
    public class AccountingHomeItemView : AdapterViewBase<AccountingHomeItem>
    {
        TextView AccountingHomeCell_Title { get; set; }
        TextView AccountingHomeCell_Details { get; set; }

        public AccountingHomeItemView(AccountingHomeItem viewModel, Context context, ViewGroup parent) : base(context, Resource.Layout.Cell_AccountingHome, parent, false, true)
        {
            // The item is stored before the bindings are made, so each binding reads this item's
            // values from the start.
            ViewModel = viewModel;

            this.OneWayBind(ViewModel, vm => vm.Detail, vc => vc.AccountingHomeCell_Details.Text);
            this.OneWayBind(ViewModel, vm => vm.Enabled, vc => vc.AccountingHomeCell_Title.Enabled);
            this.OneWayBind(ViewModel, vm => vm.Enabled, vc => vc.AccountingHomeCell_Details.Enabled);
            this.OneWayBind(ViewModel, vm => vm.Name, vc => vc.AccountingHomeCell_Title.Text);
        }
    }
}
