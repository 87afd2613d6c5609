/*
 * Shows an editable form of a site's retail rates and fees, plus a gross/net payment toggle and a
 * save action in the options menu. Each text field is bound two-way to a property on the container
 * view model's Site, so edits go straight into that shared object. BindControls reads the view
 * fields that SetupUserInterface assigns, so it relies on running after it. The save item exists
 * only once the options menu has been created, which is why the save-state subscription filters on
 * it. The gross/net toggles and PaymentTypeIndex update each other so the two buttons behave as an
 * exclusive pair.
 */
using Android.OS;
using Android.Views;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;

using ValroNix.Droid.Themes;
using ValroNix.MobileCore.ViewModels.Sites;
using ReactiveUI;

using System;
using System.Reactive.Linq;
using System.Reactive.Disposables;

using Android.Widget;
using ValroNix.MobileCore.Helpers.Converters;

namespace ValroNix.Droid.Fragments.Sites
{
    public class SiteRetailFragment : SupportFragmentBase<SiteRetailViewModel>
    {
        /// <summary>
        /// The view model wraps the container passed in, so every binding below reads and writes
        /// the container's Site rather than a copy owned by this fragment.
        /// </summary>
        public SiteRetailFragment(SiteContainerViewModel containerViewModel)
        {
            ViewModel = new SiteRetailViewModel(containerViewModel);
        }

        /// <summary>
        /// Stays null until OnCreateOptionsMenu runs; the IsExecuting subscription in BindControls
        /// checks for this before touching it.
        /// </summary>
        private IMenuItem _save;
        private ProgressBar _loading;
        private ToggleButton _gross;
        private ToggleButton _net;
        /// <summary>
        /// Each of these twelve fields is bound two-way to one Site property in BindControls.
        /// </summary>
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _facilityFee,
                                                                         _riTechnicianRates,
                                                                         _cnpRates,
                                                                         _retailSiteManagerPercent,
                                                                         _salesRep,
                                                                         _laborRatesBody,
                                                                         _taxRatesParts,
                                                                         _taxRatesLabor,
                                                                         _laborRatesPaint,
                                                                         _pmRate,
                                                                         _facilityAdminFee,
                                                                         _facilityAdminFeeThreshold;

        public override void OnResume()
        {
            base.OnResume();

            // Setting this on every resume is what makes Android call OnCreateOptionsMenu and
            // OnOptionsItemSelected for this fragment.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // This inflates through the activity's inflater rather than the one passed in. The
            // save item comes from the save_edit_menu resource.
            Activity.MenuInflater.Inflate(Resource.Menu.save_edit_menu, menu);

            // The item starts enabled here; later changes come only from the
            // SaveCommand.IsExecuting subscription.
            _save = menu.FindItem(Resource.Id.save);
            _save.SetEnabledWithAlpha(true);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.save:
                    // A save already running on the container makes a tap do nothing, but the tap
                    // is still reported as handled.
                    if (!ViewModel.ContainerViewModel.IsSaving)
                        ViewModel.SaveCommand.Execute(null);

                    return true;
            }

            // Any item other than save goes to the base class.
            return base.OnOptionsItemSelected(item);
        }

        protected override void SetupUserInterface(View view)
        {
            _loading = view.FindViewById<ProgressBar>(Resource.Id.loading);

            _facilityFee = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.facility_fee);
            _riTechnicianRates = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.ri_technician_rates);
            _cnpRates = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.cnp_rates);
            _retailSiteManagerPercent = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.retail_site_manager_percent);
            _salesRep = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.sales_rep);
            _laborRatesBody = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.labor_rates_body);
            // Only body labor, paint labor and PM rate are given the required-field style.
            _laborRatesBody.StylizeRequiredField();
            _laborRatesPaint = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.labor_rates_paint);
            _laborRatesPaint.StylizeRequiredField();
            _pmRate = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.pm_rate);
            _pmRate.StylizeRequiredField();
            _taxRatesParts = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.tax_rates_parts);
            _taxRatesLabor = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.tax_rates_labor);
            _facilityAdminFee = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.facility_admin_fee);
            _facilityAdminFeeThreshold = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.facility_admin_fee_threshold);

            _gross = view.FindViewById<ToggleButton>(Resource.Id.gross);
            _net = view.FindViewById<ToggleButton>(Resource.Id.net);
        }

        protected override void BindControls()
        {
            // Gone rather than Invisible, so the progress bar takes up no layout space when
            // loading ends.
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => {
                    _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);

            var converter = new NotConverter();

            // Bind keeps the Site property and the field's Text in sync in both directions, and
            // disposing ControlBindings ends all of them together.
            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.RetailFacilityFeePercent, vc => vc._facilityFee.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.RetailRiTechFlatRate, vc => vc._riTechnicianRates.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.RetailCnpPercent, vc => vc._cnpRates.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.RetailSiteManagerPercent, vc => vc._retailSiteManagerPercent.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.RetailSalesRepPercent, vc => vc._salesRep.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.LaborRateBody, vc => vc._laborRatesBody.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.LaborRatePaint, vc => vc._laborRatesPaint.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.PMRate, vc => vc._pmRate.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.TaxRateParts, vc => vc._taxRatesParts.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.TaxRateLabor, vc => vc._taxRatesLabor.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.FacilityAdminFee, vc => vc._facilityAdminFee.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.FacilityAdminFeeThreshold, vc => vc._facilityAdminFeeThreshold.Text)
                .DisposeWith(ControlBindings.Value);

            // Values that arrive before the menu exists are dropped by the filter, so the item
            // keeps the enabled state it was given when the menu was created.
            this.WhenAnyObservable(x => x.ViewModel.SaveCommand.IsExecuting)
                .Where(_ => _save != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isSaving => {
                    // The change is posted to the fragment's view queue and applied after the
                    // current pass, not inside the subscription.
                    View.Post(() => {
                        _save.SetEnabledWithAlpha(!isSaving);
                    });
                }).DisposeWith(ControlBindings.Value);

            // Only a change to checked sets the index; a change to unchecked is ignored, so the
            // programmatic unchecking done below does not write back.
            _gross.Events().CheckedChange.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    if (args.IsChecked)
                        ViewModel.PaymentTypeIndex = 0;
                })
                .DisposeWith(ControlBindings.Value);

            // Net maps to index 1, mirroring gross at index 0.
            _net.Events().CheckedChange.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    if (args.IsChecked)
                        ViewModel.PaymentTypeIndex = 1;
                })
                .DisposeWith(ControlBindings.Value);

            // Re-applies both states from the index, for example tapping net sets the index to 1,
            // which checks net and unchecks gross; the unchecked event from gross is then ignored,
            // so the two handlers do not loop.
            this.WhenAnyValue(x => x.ViewModel.PaymentTypeIndex)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(paymentType => {
                    _net.Checked = paymentType == 1;
                    _gross.Checked = paymentType == 0;
                })
                .DisposeWith(ControlBindings.Value);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated without a parent, and this view, not the base method's
            // result, is what the fragment returns.
            var view = inflater.Inflate(Resource.Layout.fragment_site_retail, null);

            // The base call comes after inflation and its return value is discarded.
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }
    }
}
