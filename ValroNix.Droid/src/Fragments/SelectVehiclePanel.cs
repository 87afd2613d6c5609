/*
 * Shows an estimate's vehicle panel groups in a list under a header that holds a full-vehicle
 * price field and a save button. The constructor builds the view model and starts loading, and the
 * view is inflated once and reused on later calls. Controls are found in the layout and header,
 * then bound to the view model. Choosing a panel opens a repair-operation screen with a repair or
 * conventional damage type, and a successful save pops back to the estimates menu.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Extensions;
using ValroNix.Models;
using ValroNix.Models.Enums;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;
using ValroNix.Droid.AdapterViews.RepairOperations;
using ValroNix.Droid.Extensions;
using Operation = ValroNix.MobileCore.ViewModels.Estimates.Operation;

namespace ValroNix.Droid.Fragments
{
    public class SelectVehiclePanel : SupportFragmentBase<MobileCore.ViewModels.Estimates.SelectVehiclePanel>
    {
        ListView selectionList;
        ReactiveListAdapter<MobileCore.ViewModels.Vehicles.VehiclePanelGroup> selectionListAdapter;
        TextView title;
        ProgressBar loading;
        Button save;
        EditText fullVehiclePrice;
        View listHeader, _assignedView;

        /// <summary>
        /// Loading starts here, before any view exists, so data may already be arriving when the
        /// bindings attach.
        /// </summary>
        public SelectVehiclePanel(int estimateId, ROStatusType? roStatus, Operation operation, double? fullVehiclePrice = null)
        {
            ViewModel = new MobileCore.ViewModels.Estimates.SelectVehiclePanel(estimateId, roStatus, operation, fullVehiclePrice);

            ViewModel.LoadCommand.ExecuteIfCan();
        }

        /// <summary>
        /// Android needs a public parameterless constructor to re-create a fragment, and this one
        /// leaves ViewModel unset.
        /// </summary>
        public SelectVehiclePanel() : base()
        {
        }

        public override void OnResume()
        {
            base.OnResume();
            // The kept title binding sets the title once; a panel's screen replaces it, so it is set again on return.
            Activity.ActionBar.Title = ViewModel.Title;
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;
            // Loading runs again on every return to the screen; ExecuteIfCan skips it while the
            // command cannot execute.
            ViewModel.LoadCommand.ExecuteIfCan();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Returning the cached view on re-creation keeps the header from being added to the
            // list a second time.
            if (_assignedView != null)
                return _assignedView;
            
            _assignedView = inflater.Inflate(Resource.Layout.selection_fragment, null);
            base.OnCreateView(inflater, container, savedInstanceState);

            selectionList = _assignedView.FindViewById<ListView>(Resource.Id.selection_list);

            // Passing the list as parent with attachToRoot false gives the header the list's
            // layout params without attaching it yet.
            listHeader = inflater.Inflate(Resource.Layout.select_vehicle_panel_header_view, selectionList, false);
            // The header is not selectable and takes list position zero, so adapter rows start at
            // position one.
            selectionList.AddHeaderView(listHeader, null, false);

            return _assignedView;
        }

        protected override void SetupUserInterface(View view)
        {
            if (UserInterfaceSetup)
                return;

            title = view.FindViewById<TextView>(Resource.Id.loading_title);
            loading = view.FindViewById<ProgressBar>(Resource.Id.loading_spinner);

            // Save and price live inside the header, not the fragment layout, so they are looked
            // up on listHeader.
            save = listHeader.FindViewById<Button>(Resource.Id.save);
            fullVehiclePrice = listHeader.FindViewById<EditText>(Resource.Id.full_vehicle_price);
        
        }

        protected override void BindControls()
        {
            // All bindings go into ControlBindings so they are disposed together.
            MaintainBindings = true;

            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.FullVehiclePriceField, c => c.fullVehiclePrice.Text).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.SaveCommand, c => c.save).DisposeWith(ControlBindings.Value);


            // The adapter wraps the view model's group collection and builds one
            // OperationsPanelView per group.
            selectionList.Bind((selectionListAdapter = new ReactiveListAdapter<MobileCore.ViewModels.Vehicles.VehiclePanelGroup>(ViewModel.VehiclePanelGroups, (viewModel, parent) => new OperationsPanelView(viewModel, Activity, parent)))).DisposeWith(ControlBindings.Value);



            this.WhenAnyValue(x => x.ViewModel.IsLoading).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isLoading => {
                Utilities.DismissKeyboard(this);
                loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
            }).DisposeWith(ControlBindings.Value);

            // The same spinner serves both loading and saving, so whichever flag changed last sets
            // its visibility.
            this.WhenAnyValue(x => x.ViewModel.IsSaving).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isSaving => {
                Utilities.DismissKeyboard(this);
                loading.Visibility = isSaving ? ViewStates.Visible : ViewStates.Gone;
            }).DisposeWith(ControlBindings.Value);

            // SaveSuccessful is read when the command emits, so a failed save leaves the user on
            // this screen.
            this.WhenAnyObservable(x => x.ViewModel.SaveCommand).Where(_ => ViewModel.SaveSuccessful).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                Activity.PopToLastInstanceOf<Estimate.EstimatesMenu>();
            }).DisposeWith(ControlBindings.Value);


            // SelectedVehiclePanel is read at emission, so the command must set it first; this
            // opens a REPAIR operation.
            this.WhenAnyObservable(x => x.ViewModel.VehiclePanelSelectedCommand).Select(_ => new Estimate.RepairOperation(ViewModel.EstimateId, ViewModel.SelectedVehiclePanel, DamageType.REPAIR, ViewModel.Estimate, ViewModel.RateMatrix)).Subscribe(ro => {
                SwitchToFragment(ro);
            }).DisposeWith(ControlBindings.Value);

            // Same as the selection handler but opens the operation with the CONVENTIONAL damage
            // type.
            this.WhenAnyObservable(x => x.ViewModel.VehiclePanelConventionalCommand).Select(_ => new Estimate.RepairOperation(ViewModel.EstimateId, ViewModel.SelectedVehiclePanel, DamageType.CONVENTIONAL, ViewModel.Estimate, ViewModel.RateMatrix)).Subscribe(ro => {
                SwitchToFragment(ro);
            }).DisposeWith(ControlBindings.Value);
        }
    }
}
