/*
 * Shows a list of selectable repair operations with two switches and a save menu item that opens
 * the invoice editor. The view model starts loading when the fragment is created. The list, action
 * bar title, switches, progress bar and save item then follow the view model through bindings held
 * in ControlBindings. Executing NavigateNextCommand from the save item opens EditNewInvoice, and
 * NavigateBackCommand pops the back stack. The save item is enabled only while IsLoading is false.
 */
using System;
using System.Reactive.Linq;
using Android.Content;
using Android.OS;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Fragments;
using Android.Support.V4.App;
using Android.Views;
using EightBot.BigBang.Droid.Views;
using Android.Widget;
using ValroNix.Droid.AdapterViews.Invoicing;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Invoicing;
using ReactiveUI;

namespace ValroNix.Droid.Fragments.Invoicing
{
    public class InvoicePanels : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Invoicing.InvoicePanels>
    {
        private ProgressBar _progressBar;
        private ListView _listView;
        private Switch _switchRentarelOnly;
        private Switch _switchShowConv;
        private IMenuItem nextButton;

        private ReactiveListAdapter<SelectableEstimateItemRepairOperation> _listAdapter;

        /// <summary>
        /// Builds the view model from the estimate id, total price and discount; all three are
        /// nullable and passed on as given.
        /// </summary>
        public InvoicePanels(int? estimateId, double? totalPrice, double? discount)
        {
            ViewModel = new ValroNix.MobileCore.ViewModels.Invoicing.InvoicePanels(estimateId, totalPrice, discount);
        }

        public InvoicePanels()
        {

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.InvoicePanels, null);
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Loading starts here, before any view exists, so the list and progress bar pick up
            // the state once BindControls subscribes.
            ViewModel.LoadCommand.Execute(null);
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Turning the options menu on here makes Android call OnCreateOptionsMenu, which is
            // the only place nextButton gets assigned.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The menu is inflated with the activity's inflater rather than the one passed in, and
            // only its save item is looked up afterwards.
            Activity.MenuInflater.Inflate(Resource.Menu.Search_Add_Save, menu);

            base.OnCreateOptionsMenu(menu, inflater);

            nextButton = menu.FindItem(Resource.Id.menu_save);
            // FindItem gives null when the menu has no menu_save item, which the null-conditional
            // call tolerates.
            nextButton?.SetEnabledWithAlpha(!ViewModel.IsLoading);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_save:
                    ViewModel.NavigateNextCommand.Execute(null);
                    // Returning true marks the tap as handled; any other item falls through to the
                    // base class.
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void SetupUserInterface(View view)
        {
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.InvoicePanels_ProgressBar);
            _listView = view.FindViewById<ListView>(Resource.Id.list);
            _switchRentarelOnly = view.FindViewById<Switch>(Resource.Id.InvoicePanels_RentarelOnlySwitch);
            _switchShowConv = view.FindViewById<Switch>(Resource.Id.InvoicePanels_ShowConvSwitch);
            var emptyList = view.FindViewById<TextView>(Resource.Id.listEmpty);

            // The list shows the listEmpty text whenever the adapter has no rows.
            _listView.EmptyView = emptyList;
        }

        protected override void BindControls()
        {
            // Each entry of SelectableEstimateItems gets its own InvoicePanelView row, and the
            // adapter is also kept in _listAdapter.
            _listView.Bind(
                _listAdapter = new ReactiveListAdapter<SelectableEstimateItemRepairOperation>(
                    ViewModel.SelectableEstimateItems,
                    (viewModel, parent) => new InvoicePanelView(viewModel, Activity, parent))
            ).DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title).DisposeWith(ControlBindings);

            // These are two-way bindings: flipping a switch writes the view-model flag, and a
            // change to the flag moves the switch.
            this.Bind(ViewModel, vm => vm.RentarelOnly, c => c._switchRentarelOnly.Checked).DisposeWith(ControlBindings);
            this.Bind(ViewModel, vm => vm.ShowConv, c => c._switchShowConv.Checked).DisposeWith(ControlBindings);

            // Command results are moved to the main thread before the fragment manager is touched.
            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => FragmentManager.PopBackStack())
                .DisposeWith(ControlBindings);

            // The editor receives Invoice, InvoiceModel, true and HasSite, all read at the moment
            // the command emits.
            this.WhenAnyObservable(x => x.ViewModel.NavigateNextCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => SwitchToFragment(new EditNewInvoice(ViewModel.Invoice, ViewModel.InvoiceModel, true, ViewModel.HasSite)))
                .DisposeWith(ControlBindings);

            // While loading, the bar is shown; afterwards it is set to Gone, so it also gives up
            // its space in the layout.
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => _progressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone)
                .DisposeWith(ControlBindings);

            // Clears or sets the save item whenever loading changes. nextButton is assigned only
            // in OnCreateOptionsMenu, so an IsLoading change pushed before the menu exists is
            // skipped here and the menu sets the starting state when it is built.
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => nextButton?.SetEnabledWithAlpha(!isLoading))
                .DisposeWith(ControlBindings);
        }
    }
}
