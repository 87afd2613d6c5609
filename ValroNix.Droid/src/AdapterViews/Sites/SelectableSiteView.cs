/*
 * Renders a site as a selectable list row, showing its name, address and a checkbox that mirrors
 * IsSelected. Taps on the checkbox run the site's ViewCommand rather than writing IsSelected
 * directly. All bindings and the click subscription share DisposeWithBinding, so disposing it
 * detaches the row from its view model.
 */
using System;
using System.Reactive.Linq;
using Android.Content;
using Android.Widget;
using Android.Views;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Sites;
using ReactiveUI;

namespace ValroNix.Droid.AdapterViews.Sites
{
    public class SelectableSiteView : AdapterViewBase<MobileCore.ViewModels.Sites.Site>
    {
        public SelectableSiteView(MobileCore.ViewModels.Sites.Site viewModel, Context context, ViewGroup parent) : base(context, Resource.Layout.listItem_siteSelectable, parent)
        {
            this.ViewModel = viewModel;

            this.OneWayBind(this.ViewModel,
                    vm => vm.Name,
                    c => c.selectableSiteCell_name.Text)
                .DisposeWith(DisposeWithBinding);

            this.OneWayBind(this.ViewModel,
                    vm => vm.Address,
                    c => c.selectableSiteCell_address.Text)
                .DisposeWith(DisposeWithBinding);

            // Checked only follows IsSelected; when the view model raises a change, the box is
            // reset to match it.
            this.OneWayBind(this.ViewModel,
                    vm => vm.IsSelected,
                    c => c.selectableSiteCell_checkBox.Checked)
                .DisposeWith(this.DisposeWithBinding);

            // Android toggles Checked itself before this handler runs. The command receives a null
            // parameter, and any change to IsSelected comes back through the binding above.
            // ObserveOn keeps the command on the main thread scheduler.
            this.selectableSiteCell_checkBox.Events().Click
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(args => this.ViewModel.ViewCommand.Execute(null))
                    .DisposeWith(this.DisposeWithBinding);
        }

        TextView selectableSiteCell_name { get; set; }
        TextView selectableSiteCell_address { get; set; }
        CheckBox selectableSiteCell_checkBox { get; set; }
    }
}
