/*
 * Edits one site's wholesale rates through a view model built over the site container.
 * SetupUserInterface looks up twenty-two text fields and fifteen Flat/percent toggle pairs into
 * fields. BindControls dereferences those fields, so it needs them set first; it binds each text
 * both ways to a Site property and each pair through BindRateType. The save menu item exists only
 * once OnResume turns the options menu on. A tap runs SaveCommand unless the container is already
 * saving, and the item follows SaveCommand.IsExecuting while the command runs.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using ValroNix.MobileCore.ViewModels.Sites;
using ReactiveUI;

namespace ValroNix.Droid.Fragments.Sites
{
    /// <summary>
    /// The wholesale site's profile page, the sibling of SiteRetailFragment: every field binds to
    /// ContainerViewModel.Site, and each rate that can be a flat amount or a percentage has a
    /// Flat and a percent toggle of which exactly one is checked.
    /// </summary>
    public class SiteWholesaleFragment : SupportFragmentBase<SiteWholesaleViewModel>
    {
        /// <summary>
        /// The view model is made here, before any view exists, so BindControls can bind against it
        /// as soon as the controls are found.
        /// </summary>
        public SiteWholesaleFragment(SiteContainerViewModel containerViewModel)
        {
            ViewModel = new SiteWholesaleViewModel(containerViewModel);
        }

        /// <summary>
        /// Null until OnCreateOptionsMenu runs, and that only follows OnResume turning the menu on.
        /// The save-state subscription in BindControls skips values while it is still null.
        /// </summary>
        private IMenuItem _save;
        /// <summary>
        /// Shown while ViewModel.IsLoading is true, and Gone (taking no space) otherwise.
        /// </summary>
        private ProgressBar _loading;
        /// <summary>
        /// Twenty-two text fields follow, each bound both ways in BindControls to the Site property
        /// of nearly the same name. The labor, PM, tax and facility fee fields have no Flat/percent
        /// pair.
        /// </summary>
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _grossVehiclePriceCar;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _grossVehiclePriceSuv;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _grossVehiclePriceTruck;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _grossVehiclePriceVan;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _rentarelTechRateCar;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _rentarelTechRateSuv;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _rentarelTechRateTruck;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _rentarelTechRateVan;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _riTechRateCar;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _riTechRateSuv;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _riTechRateTruck;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _riTechRateVan;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _cnpRate;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _siteManagerRate;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _salesRepRate;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _laborRatesBody;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _laborRatesPaint;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _pmRate;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _taxRatesParts;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _taxRatesLabor;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _facilityAdminFee;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText _facilityAdminFeeThreshold;
        /// <summary>
        /// One pair for each rate that can be flat or a percentage, fifteen in all. They follow the
        /// same order as the first fifteen text fields, and BindRateType ties each pair to its own
        /// Site flag.
        /// </summary>
        private ToggleButton _grossVehiclePriceCarFlat, _grossVehiclePriceCarPercent;
        private ToggleButton _grossVehiclePriceSuvFlat, _grossVehiclePriceSuvPercent;
        private ToggleButton _grossVehiclePriceTruckFlat, _grossVehiclePriceTruckPercent;
        private ToggleButton _grossVehiclePriceVanFlat, _grossVehiclePriceVanPercent;
        private ToggleButton _rentarelTechRateCarFlat, _rentarelTechRateCarPercent;
        private ToggleButton _rentarelTechRateSuvFlat, _rentarelTechRateSuvPercent;
        private ToggleButton _rentarelTechRateTruckFlat, _rentarelTechRateTruckPercent;
        private ToggleButton _rentarelTechRateVanFlat, _rentarelTechRateVanPercent;
        private ToggleButton _riTechRateCarFlat, _riTechRateCarPercent;
        private ToggleButton _riTechRateSuvFlat, _riTechRateSuvPercent;
        private ToggleButton _riTechRateTruckFlat, _riTechRateTruckPercent;
        private ToggleButton _riTechRateVanFlat, _riTechRateVanPercent;
        private ToggleButton _cnpRateFlat, _cnpRatePercent;
        private ToggleButton _siteManagerRateFlat, _siteManagerRatePercent;
        private ToggleButton _salesRepRateFlat, _salesRepRatePercent;

        /// <summary>
        /// The options menu is turned on here rather than at creation, so the save item is only
        /// built once the fragment has resumed.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            HasOptionsMenu = true;
        }

        /// <summary>
        /// Inflates with the activity's inflater instead of the one passed in, and starts the save
        /// item enabled. After that, its state follows SaveCommand.IsExecuting through the last
        /// subscription in BindControls.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate(Resource.Menu.save_edit_menu, menu);

            // FindItem gives null if save_edit_menu holds no save item, and the next line would
            // then throw.
            _save = menu.FindItem(Resource.Id.save);
            _save.SetEnabledWithAlpha(true);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.save:
                    // As on the retail page, a tap while the container is saving does nothing.
                    if (!ViewModel.ContainerViewModel.IsSaving)
                        ViewModel.SaveCommand.Execute(null);

                    // The tap counts as handled whether or not the command ran, so it is not
                    // passed on.
                    return true;
            }

            // Every other item goes to the base handler.
            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with no parent, so the view is not attached here. The fragment adds the
            // returned view to container itself.
            var view = inflater.Inflate(Resource.Layout.Sites_SiteWholesale, null);

            // The base call's result is discarded; only the view inflated above is returned.
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        /// <summary>
        /// A lookup returns null when the layout has no such id, and the matching binding in
        /// BindControls then fails on that field. These ids must therefore match
        /// Sites_SiteWholesale.
        /// </summary>
        protected override void SetupUserInterface(View view)
        {
            _loading = view.FindViewById<ProgressBar>(Resource.Id.loading);

            _grossVehiclePriceCar = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_GrossVehiclePriceCar);
            _grossVehiclePriceSuv = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_GrossVehiclePriceSuv);
            _grossVehiclePriceTruck = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_GrossVehiclePriceTruck);
            _grossVehiclePriceVan = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_GrossVehiclePriceVan);
            _rentarelTechRateCar = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_RentarelTechnicianRatesCar);
            _rentarelTechRateSuv = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_RentarelTechnicianRatesSuv);
            _rentarelTechRateTruck = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_RentarelTechnicianRatesTruck);
            _rentarelTechRateVan = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_RentarelTechnicianRatesVan);
            _riTechRateCar = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_RiTechnicianRatesCar);
            _riTechRateSuv = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_RiTechnicianRatesSuv);
            _riTechRateTruck = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_RiTechnicianRatesTruck);
            _riTechRateVan = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_RiTechnicianRatesVan);
            _cnpRate = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_CnpRates);
            _siteManagerRate = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_SiteManagerRates);
            _salesRepRate = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_SalesRepRates);
            _laborRatesBody = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_LaborRatesBody);
            _laborRatesPaint = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_LaborRatesPaint);
            _pmRate = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_PMRate);
            _taxRatesParts = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_TaxRatesParts);
            _taxRatesLabor = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_TaxRatesLabor);
            _facilityAdminFee = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_FacilityAdminFee);
            _facilityAdminFeeThreshold = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteWholesale_FacilityAdminFeeThreshold);

            _grossVehiclePriceCarFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_GrossVehiclePriceCarTypeFlat);
            _grossVehiclePriceCarPercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_GrossVehiclePriceCarTypePercent);
            _grossVehiclePriceSuvFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_GrossVehiclePriceSuvTypeFlat);
            _grossVehiclePriceSuvPercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_GrossVehiclePriceSuvTypePercent);
            _grossVehiclePriceTruckFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_GrossVehiclePriceTruckTypeFlat);
            _grossVehiclePriceTruckPercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_GrossVehiclePriceTruckTypePercent);
            _grossVehiclePriceVanFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_GrossVehiclePriceVanTypeFlat);
            _grossVehiclePriceVanPercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_GrossVehiclePriceVanTypePercent);
            // The car pairs of the Rentarel and Ri rates use ids without Car in them, unlike the
            // SUV, truck and van pairs. A layout rename has to keep these exact ids.
            _rentarelTechRateCarFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RentarelTechnicianRatesTypeFlat);
            _rentarelTechRateCarPercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RentarelTechnicianRatesTypePercent);
            _rentarelTechRateSuvFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RentarelTechnicianRatesSuvTypeFlat);
            _rentarelTechRateSuvPercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RentarelTechnicianRatesSuvTypePercent);
            _rentarelTechRateTruckFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RentarelTechnicianRatesTruckTypeFlat);
            _rentarelTechRateTruckPercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RentarelTechnicianRatesTruckTypePercent);
            _rentarelTechRateVanFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RentarelTechnicianRatesVanTypeFlat);
            _rentarelTechRateVanPercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RentarelTechnicianRatesVanTypePercent);
            _riTechRateCarFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RiTechnicianRatesTypeFlat);
            _riTechRateCarPercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RiTechnicianRatesTypePercent);
            _riTechRateSuvFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RiTechnicianRatesSuvTypeFlat);
            _riTechRateSuvPercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RiTechnicianRatesSuvTypePercent);
            _riTechRateTruckFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RiTechnicianRatesTruckTypeFlat);
            _riTechRateTruckPercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RiTechnicianRatesTruckTypePercent);
            _riTechRateVanFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RiTechnicianRatesVanTypeFlat);
            _riTechRateVanPercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_RiTechnicianRatesVanTypePercent);
            _cnpRateFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_CnpRatesTypeFlat);
            _cnpRatePercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_CnpRatesTypePercent);
            _siteManagerRateFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_SiteManagerRatesTypeFlat);
            _siteManagerRatePercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_SiteManagerRatesTypePercent);
            _salesRepRateFlat = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_SalesRepRatesTypeFlat);
            _salesRepRatePercent = view.FindViewById<ToggleButton>(Resource.Id.SiteWholesale_SalesRepRatesTypePercent);
        }

        /// <summary>
        /// Every subscription below goes into ControlBindings.Value, one disposable group for the
        /// whole page, so all of them end together when that group is disposed.
        /// </summary>
        protected override void BindControls()
        {
            // Views may only be touched on the UI thread, hence ObserveOn before the spinner's
            // visibility is set.
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => {
                    _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);

            // Bind works both ways: typing writes the Site property, and a change the Site
            // property raises rewrites the field. The path runs through ContainerViewModel.Site,
            // so the edits go to whichever Site that chain holds at the time.
            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.GrossVehiclePriceCar, vc => vc._grossVehiclePriceCar.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.GrossVehiclePriceSuv, vc => vc._grossVehiclePriceSuv.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.GrossVehiclePriceTruck, vc => vc._grossVehiclePriceTruck.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.GrossVehiclePriceVan, vc => vc._grossVehiclePriceVan.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.RentarelTechRateCar, vc => vc._rentarelTechRateCar.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.RentarelTechRateSuv, vc => vc._rentarelTechRateSuv.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.RentarelTechRateTruck, vc => vc._rentarelTechRateTruck.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.RentarelTechRateVan, vc => vc._rentarelTechRateVan.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.RiTechRateCar, vc => vc._riTechRateCar.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.RiTechRateSuv, vc => vc._riTechRateSuv.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.RiTechRateTruck, vc => vc._riTechRateTruck.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.RiTechRateVan, vc => vc._riTechRateVan.Text)
                .DisposeWith(ControlBindings.Value);

            // CnpRate, SiteManagerRate and SalesRepRate also carry a Flat/percent flag, bound
            // further down with the vehicle rates.
            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.CnpRate, vc => vc._cnpRate.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.SiteManagerRate, vc => vc._siteManagerRate.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.SalesRepRate, vc => vc._salesRepRate.Text)
                .DisposeWith(ControlBindings.Value);

            // The fields say Rates while the Site properties say Rate, and each binding pairs them
            // by hand. A rename must be made on both sides.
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

            // The fee and its threshold are plain values with no type flag, bound like the rest.
            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.FacilityAdminFee, vc => vc._facilityAdminFee.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.ContainerViewModel.Site.FacilityAdminFeeThreshold, vc => vc._facilityAdminFeeThreshold.Text)
                .DisposeWith(ControlBindings.Value);

            // Each call passes the flag twice. The expression is watched for changes, and the
            // setter writes it, because an expression can only be read here. For example, with
            // IsGrossVehiclePricePercent false at bind time, the car Flat toggle ends checked and
            // its percent toggle unchecked.
            BindRateType(_grossVehiclePriceCarFlat, _grossVehiclePriceCarPercent, x => x.ViewModel.ContainerViewModel.Site.IsGrossVehiclePricePercent, isPercent => ViewModel.ContainerViewModel.Site.IsGrossVehiclePricePercent = isPercent);
            BindRateType(_grossVehiclePriceSuvFlat, _grossVehiclePriceSuvPercent, x => x.ViewModel.ContainerViewModel.Site.IsGrossVehiclePriceSuvPercent, isPercent => ViewModel.ContainerViewModel.Site.IsGrossVehiclePriceSuvPercent = isPercent);
            BindRateType(_grossVehiclePriceTruckFlat, _grossVehiclePriceTruckPercent, x => x.ViewModel.ContainerViewModel.Site.IsGrossVehiclePriceTruckPercent, isPercent => ViewModel.ContainerViewModel.Site.IsGrossVehiclePriceTruckPercent = isPercent);
            BindRateType(_grossVehiclePriceVanFlat, _grossVehiclePriceVanPercent, x => x.ViewModel.ContainerViewModel.Site.IsGrossVehiclePriceVanPercent, isPercent => ViewModel.ContainerViewModel.Site.IsGrossVehiclePriceVanPercent = isPercent);
            BindRateType(_rentarelTechRateCarFlat, _rentarelTechRateCarPercent, x => x.ViewModel.ContainerViewModel.Site.IsRentarelTechRateCarPercent, isPercent => ViewModel.ContainerViewModel.Site.IsRentarelTechRateCarPercent = isPercent);
            BindRateType(_rentarelTechRateSuvFlat, _rentarelTechRateSuvPercent, x => x.ViewModel.ContainerViewModel.Site.IsRentarelTechRateSuvPercent, isPercent => ViewModel.ContainerViewModel.Site.IsRentarelTechRateSuvPercent = isPercent);
            BindRateType(_rentarelTechRateTruckFlat, _rentarelTechRateTruckPercent, x => x.ViewModel.ContainerViewModel.Site.IsRentarelTechRateTruckPercent, isPercent => ViewModel.ContainerViewModel.Site.IsRentarelTechRateTruckPercent = isPercent);
            BindRateType(_rentarelTechRateVanFlat, _rentarelTechRateVanPercent, x => x.ViewModel.ContainerViewModel.Site.IsRentarelTechRateVanPercent, isPercent => ViewModel.ContainerViewModel.Site.IsRentarelTechRateVanPercent = isPercent);
            BindRateType(_riTechRateCarFlat, _riTechRateCarPercent, x => x.ViewModel.ContainerViewModel.Site.IsRiTechRateCarPercent, isPercent => ViewModel.ContainerViewModel.Site.IsRiTechRateCarPercent = isPercent);
            BindRateType(_riTechRateSuvFlat, _riTechRateSuvPercent, x => x.ViewModel.ContainerViewModel.Site.IsRiTechRateSuvPercent, isPercent => ViewModel.ContainerViewModel.Site.IsRiTechRateSuvPercent = isPercent);
            BindRateType(_riTechRateTruckFlat, _riTechRateTruckPercent, x => x.ViewModel.ContainerViewModel.Site.IsRiTechRateTruckPercent, isPercent => ViewModel.ContainerViewModel.Site.IsRiTechRateTruckPercent = isPercent);
            BindRateType(_riTechRateVanFlat, _riTechRateVanPercent, x => x.ViewModel.ContainerViewModel.Site.IsRiTechRateVanPercent, isPercent => ViewModel.ContainerViewModel.Site.IsRiTechRateVanPercent = isPercent);
            BindRateType(_cnpRateFlat, _cnpRatePercent, x => x.ViewModel.ContainerViewModel.Site.IsCnpRatePercent, isPercent => ViewModel.ContainerViewModel.Site.IsCnpRatePercent = isPercent);
            BindRateType(_siteManagerRateFlat, _siteManagerRatePercent, x => x.ViewModel.ContainerViewModel.Site.IsSiteManagerRatePercent, isPercent => ViewModel.ContainerViewModel.Site.IsSiteManagerRatePercent = isPercent);
            BindRateType(_salesRepRateFlat, _salesRepRatePercent, x => x.ViewModel.ContainerViewModel.Site.IsSalesRepRatePercent, isPercent => ViewModel.ContainerViewModel.Site.IsSalesRepRatePercent = isPercent);

            // WhenAnyObservable follows SaveCommand.IsExecuting and switches to the new command's
            // stream if ViewModel changes. Values arriving before the menu exists are dropped by
            // the null check. View.Post then queues the enable call, so it runs after the UI
            // thread's current work rather than inside it.
            this.WhenAnyObservable(x => x.ViewModel.SaveCommand.IsExecuting)
                .Where(_ => _save != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isSaving => {
                    View.Post(() => {
                        // Enabled exactly when no save is running, and disabled for as long as one
                        // is.
                        _save.SetEnabledWithAlpha(!isSaving);
                    });
                }).DisposeWith(ControlBindings.Value);
        }

        /// <summary>
        /// Checking one toggle of a pair sets the rate's type, and each change of the type checks
        /// exactly one of the two, as the retail page does for gross and net.
        /// </summary>
        private void BindRateType(ToggleButton flat, ToggleButton percent, Expression<Func<SiteWholesaleFragment, bool>> isPercent, Action<bool> setIsPercent)
        {
            // Only a toggle becoming checked writes the flag. The unchecks that the subscription
            // below causes are filtered out here, so clearing the other toggle is never read as a
            // change of type.
            flat.Events().CheckedChange
                .Where(args => args.IsChecked)
                .Subscribe(_ => setIsPercent(false))
                .DisposeWith(ControlBindings.Value);

            // Checking percent writes true, and the subscription below then clears the flat
            // toggle.
            percent.Events().CheckedChange
                .Where(args => args.IsChecked)
                .Subscribe(_ => setIsPercent(true))
                .DisposeWith(ControlBindings.Value);

            // WhenAnyValue emits the current flag at once, so both toggles show the stored type as
            // soon as binding runs. For example, the user checks Flat, setIsPercent(false) runs
            // and this emits false. Percent is unchecked, an event filtered out above, and Flat is
            // already checked, so it raises no new event.
            this.WhenAnyValue(isPercent)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(value => {
                    // Percent is set before flat. When the flag turns true from the model side,
                    // checking percent writes the same true back once, and then flat is cleared.
                    percent.Checked = value;
                    flat.Checked = !value;
                })
                .DisposeWith(ControlBindings.Value);
        }
    }
}
