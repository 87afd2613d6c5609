/*
 * Edits the estimate-list filter view model from an Android support fragment. Switches turn each
 * filter criterion on or off, and date fields, spinners and a project/site picker set the
 * criterion values. An Apply menu item runs the view model's ApplyCommand. OnCreate starts loading
 * the filter data and the nested project/site filter data. SetupUserInterface fills the view
 * fields that BindControls then wires to ViewModel and ViewModel.Filter, adding every binding and
 * subscription to ControlBindings so they are disposed together.
 */
using System;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;
using ValroNix.Droid;

namespace ValroNix.Droid.Fragments.Estimate
{
    public class EstimateListFilter : SupportFragmentBase<MobileCore.ViewModels.Estimates.EstimateListFilter>
    {
        /// <summary>
        /// Each switch is two-way bound to one IsFiltering flag on ViewModel.Filter, and that flag
        /// also enables or disables the inputs for its criterion.
        /// </summary>
        Switch _filterByDateEnabled;
        Switch _filterByEstimateStatusEnabled;
        Switch _filterByRepairOrderStatusEnabled;
        Switch _filterByProjectSiteEnabled;
        Switch _filterBySupplementsEnabled;
        Switch _filterByEstimatorEnabled;
        EditText _fromDate;
        EditText _toDate;
        EditText _selectedProjectAndSite;
        Button _selectProjectAndSite;
        Spinner _selectedEstimateStatus;
        Spinner _selectedRepairOrderStatus;
        Spinner _selectedProject;
        Spinner _selectedSite;
        Spinner _selectedEstimator;
        ProgressBar _loading;
        TextView _filterByRepairOrderStatusHeader;
        TextView _filterByProjectSiteHeader;

        /// <summary>
        /// When filter is null, the fragment falls back to the shared Instance. A call with no
        /// arguments binds to the parameterless constructor instead of this one, and that
        /// constructor ends with the same Instance.
        /// </summary>
        public EstimateListFilter(MobileCore.ViewModels.Estimates.EstimateListFilter filter = null)
        {
            ViewModel = filter ?? MobileCore.ViewModels.Estimates.EstimateListFilter.Instance;
        }

        /// <summary>
        /// The parameterless constructor, used when the fragment is re-created, takes the shared
        /// Instance that the estimate list filters with.
        /// </summary>
        public EstimateListFilter()
        {
            ViewModel = MobileCore.ViewModels.Estimates.EstimateListFilter.Instance;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The apply menu is inflated through the activity's MenuInflater rather than the
            // inflater parameter, and it is added to the menu passed in.
            var inflator = Activity.MenuInflater;

            inflator.Inflate(Resource.Menu.apply, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.apply:
                    // The Apply item is disabled and dimmed before ApplyCommand runs, so a second
                    // tap cannot execute the command again. The method returns true to mark the
                    // item as handled, and any other item goes to the base implementation.
                    item.SetEnabledWithAlpha(false);
                    ViewModel.ApplyCommand.Execute(null);
                    return true;
            }
            
            return base.OnOptionsItemSelected(item);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Android calls OnCreateOptionsMenu for a fragment only when HasOptionsMenu is true,
            // so without this line the Apply item would not appear.
            HasOptionsMenu = true;
            // Loading starts here, before any view exists. The IsLoading subscription in
            // BindControls later shows the progress bar while loading is still running.
            ViewModel.LoadCommand.Execute(null);
            ViewModel.EstimateListProjectSiteFilter.LoadCommand.Execute(null);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated with a null root, so no parent is attached to it at this
            // point.
            return inflater.Inflate(Resource.Layout.EstimateListFilter, null);
        }

        protected override void SetupUserInterface(View view)
        {
            _loading = view.FindViewById<ProgressBar>(Resource.Id.loading);
            _filterByDateEnabled = view.FindViewById<Switch>(Resource.Id.filter_by_date_enabled);
            _fromDate = view.FindViewById<EditText>(Resource.Id.from_date);
            _toDate = view.FindViewById<EditText>(Resource.Id.to_date);

            _filterByEstimateStatusEnabled = view.FindViewById<Switch>(Resource.Id.filter_by_estimate_status_enabled);
            _selectedEstimateStatus = view.FindViewById<Spinner>(Resource.Id.selected_estimate_status);

            _filterByRepairOrderStatusHeader = view.FindViewById<TextView>(Resource.Id.filter_by_repair_operation_status_header);
            _filterByRepairOrderStatusEnabled = view.FindViewById<Switch>(Resource.Id.filter_by_repair_operation_status_enabled);
            _selectedRepairOrderStatus = view.FindViewById<Spinner>(Resource.Id.selected_repair_operation_status);

            _filterByProjectSiteHeader = view.FindViewById<TextView>(Resource.Id.filter_by_project_site_header);
            _filterByProjectSiteEnabled = view.FindViewById<Switch>(Resource.Id.filter_by_project_site_enabled);
            _selectedProjectAndSite = view.FindViewById<EditText>(Resource.Id.selected_project_and_site);
            _selectProjectAndSite = view.FindViewById<Button>(Resource.Id.select_project_and_site);

            _filterBySupplementsEnabled = view.FindViewById<Switch>(Resource.Id.filter_by_supplements_enabled);

            _filterByEstimatorEnabled = view.FindViewById<Switch>(Resource.Id.filter_by_estimator_enabled);
            _selectedEstimator = view.FindViewById<Spinner>(Resource.Id.selected_estimator);
        }
        
        protected override void BindControls()
        {
            // WhenAnyValue emits the current IsLoading value first and then each change. On every
            // emission the keyboard is dismissed and the progress bar is shown or hidden.
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .Subscribe(isLoading =>
                {
                    Utilities.DismissKeyboard(this);
                    _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.Filter.IsFilteringDate, c => c._filterByDateEnabled.Checked).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.Filter.IsFilteringDate, c => c._fromDate.Enabled).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.Filter.IsFilteringDate, c => c._toDate.Enabled).DisposeWith(ControlBindings.Value);

            // The text fields are bound to the FromDateField and ToDateField strings. The nullable
            // Filter.FromDate and Filter.ToDate are set separately, by the focus handlers below.
            this.Bind(ViewModel, vm => vm.FromDateField, c => c._fromDate.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.ToDateField, c => c._toDate.Text).DisposeWith(ControlBindings.Value);

            // Only focus gain passes the Where filter, so tapping a field that already has focus
            // does not reopen the picker. The picker starts at the current Filter.FromDate.
            _fromDate.Events()
                     .FocusChange
                     .Where(args => args.HasFocus)
                     .ObserveOn(RxApp.MainThreadScheduler)
                     .Subscribe(async _ =>
                    {
                        var newFromDate = await ModalDatePickerDialog.ShowModalDatePickerDialogAsync(Activity, ViewModel.Filter.FromDate, "Select From Date");
                        // A chosen date is written as the full month name, the day without a
                        // leading zero, a comma and the four-digit year. When the picker returns
                        // no value, the text is cleared and FromDate becomes null.
                        ViewModel.FromDateField = newFromDate.HasValue 
                            ? newFromDate.Value.ToString("MMMM d, yyyy")
                            : string.Empty;
                        ViewModel.Filter.FromDate = newFromDate;
                    })
                     .DisposeWith(ControlBindings.Value);

            _toDate.Events()
                   .FocusChange
                   .Where(args => args.HasFocus)
                   .ObserveOn(RxApp.MainThreadScheduler)
                   .Subscribe(async _ =>
                  {
                      // This mirrors the from-date handler, but for ToDate, with its own dialog
                      // title.
                      var newToDate = await ModalDatePickerDialog.ShowModalDatePickerDialogAsync(Activity, ViewModel.Filter.ToDate, "Select To Date");
                      ViewModel.ToDateField = newToDate.HasValue 
                                                ? newToDate.Value.ToString("MMMM d, yyyy")
                                                : string.Empty;
                      ViewModel.Filter.ToDate = newToDate;
                  })
                   .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.Filter.IsFilteringInvoiceStatus, c => c._filterByEstimateStatusEnabled.Checked).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.Filter.IsFilteringInvoiceStatus, c => c._selectedEstimateStatus.Enabled).DisposeWith(ControlBindings.Value);
            
            // Each InvoiceStatuses item carries an integer Value, which is cast to
            // InvoiceFilterStatusType when it is selected, and a null item clears the status. The
            // match predicate compares an item's Value with the current status cast to int, and it
            // is false while no status is set. Key supplies the label for each item.
            _selectedEstimateStatus.Bind(ViewModel.InvoiceStatuses,
                                         item => { ViewModel.Filter.InvoiceStatus = item == null ? (ValroNix.Models.InvoiceFilterStatusType?)null : (ValroNix.Models.InvoiceFilterStatusType)item.Value; },
                                         x => x != null && ViewModel != null && ViewModel.Filter.InvoiceStatus.HasValue && x.Value.Equals((int)ViewModel.Filter.InvoiceStatus.Value),
                                         x => x.Key,
                                         "No Invoice Status")
                                 .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.Filter.IsFilteringRepairOrderStatus, c => c._filterByRepairOrderStatusEnabled.Checked).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.Filter.IsFilteringRepairOrderStatus, c => c._selectedRepairOrderStatus.Enabled).DisposeWith(ControlBindings.Value);

            // This works the same way as the invoice status spinner, but it maps an item's integer
            // Value to ROStatusType on Filter.RepairOrderStatus.
            _selectedRepairOrderStatus.Bind(ViewModel.RepairOperationStatuses,
                                            item => { ViewModel.Filter.RepairOrderStatus = item == null ? (ValroNix.Models.ROStatusType?)null : (ValroNix.Models.ROStatusType)item.Value; },
                                            x => x != null && ViewModel != null && ViewModel.Filter.RepairOrderStatus.HasValue && x.Value.Equals((int)ViewModel.Filter.RepairOrderStatus.Value),
                                            x => x.Key,
                                            "No Repair Order Status")
                                      .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.Filter.IsFilteringProjectSite, c => c._filterByProjectSiteEnabled.Checked).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.Filter.IsFilteringProjectSite, c => c._selectedProjectAndSite.Enabled).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.Filter.IsFilteringProjectSite, c => c._selectProjectAndSite.Enabled).DisposeWith(ControlBindings.Value);
            // The project/site text is bound one way from ProjectAndSiteFiltersFormatted, so the
            // user cannot type a selection. Changes come only from the picker that the button
            // opens.
            this.OneWayBind(ViewModel, vm => vm.ProjectAndSiteFiltersFormatted, c => c._selectedProjectAndSite.Text).DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.Filter.IsFilteringSupplement, c => c._filterBySupplementsEnabled.Checked).DisposeWith(ControlBindings.Value);

            // A click only executes FilterProjectSiteCommand. Navigation happens when
            // PresentProjectSiteFilterCommand emits, as handled below.
            _selectProjectAndSite.Events()
                                 .Click
                                 .ObserveOn(RxApp.MainThreadScheduler)
                                 .Subscribe(_ => ViewModel.FilterProjectSiteCommand.Execute(null))
                                 .DisposeWith(ControlBindings.Value);
            
            this.WhenAnyObservable(c => c.ViewModel.PresentProjectSiteFilterCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // The nested view model instance is passed on, so the picker edits the same
                    // EstimateListProjectSiteFilter whose LoadCommand ran in OnCreate.
                    var filterList = new EstimateListProjectSiteFilter(ViewModel.EstimateListProjectSiteFilter);
                    SwitchToFragment(filterList);
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.RepairOrderStatusVisible)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // The chained assignment gives the header, the switch and the spinner one
                    // shared visibility. That visibility is read from
                    // ViewModel.RepairOrderStatusVisible rather than from the emitted value.
                    _filterByRepairOrderStatusHeader.Visibility = _filterByRepairOrderStatusEnabled.Visibility = _selectedRepairOrderStatus.Visibility = ViewModel.RepairOrderStatusVisible ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.ProjectSiteVisible)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // All four project/site controls are shown or hidden together according to
                    // ProjectSiteVisible.
                    _filterByProjectSiteHeader.Visibility = _filterByProjectSiteEnabled.Visibility = _selectedProjectAndSite.Visibility = _selectProjectAndSite.Visibility = ViewModel.ProjectSiteVisible ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.Filter.IsFilteringEstimator, c => c._filterByEstimatorEnabled.Checked).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.Filter.IsFilteringEstimator, c => c._selectedEstimator.Enabled).DisposeWith(ControlBindings.Value);

            // Estimators are matched by AccountId rather than by reference, so an Estimator object
            // that is a different instance with the same AccountId still selects its entry.
            // LastNameFirstName supplies the label for each item.
            _selectedEstimator.Bind(ViewModel.Estimators,
                                    item => { ViewModel.Filter.Estimator = item; },
                                    x => x != null && ViewModel != null && ViewModel?.Filter?.Estimator != null && x.AccountId == ViewModel.Filter.Estimator.AccountId,
                                    x => x.LastNameFirstName,
                                    "No Estimator")
                              .DisposeWith(ControlBindings.Value);
        }
    }
}
