/*
 * Drives the Android screen for editing the repair operation of one vehicle panel within an
 * estimate, with the logic held in a view model of the same name. The full constructor builds that
 * view model. The parameterless constructor leaves it unset, which is why most members reach it
 * through null-conditional access. OnCreateView inflates the layout once and caches it, and
 * SetupUserInterface then looks up the widgets and applies shared button styles. The options menu
 * links a notes item and a photos action view to view model commands, and pressing back asks the
 * user to confirm before leaving.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Interfaces;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.Values;
using ValroNix.Droid.Themes;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.RateMatrix;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models.Enums;
using ReactiveUI;
using Splat;
using DamageType = ValroNix.Models.Enums.DamageType;

namespace ValroNix.Droid.Fragments.Estimate
{
    public partial class RepairOperation : SupportFragmentBase<MobileCore.ViewModels.Estimates.RepairOperation>, IFragmentNavigatingBack
    {
        /// <summary>
        /// Passes all five arguments unchanged to the view model constructor, so the fragment holds
        /// no estimate or panel state of its own.
        /// </summary>
        public RepairOperation(int estimateId, VehiclePanel vehiclePanel, DamageType defaultTypeOfDamage, MobileCore.ViewModels.Estimates.Estimate estimate, MobileCore.ViewModels.RateMatrix.RateMatrix rateMatrix)
        {
            ViewModel = new MobileCore.ViewModels.Estimates.RepairOperation(estimateId, vehiclePanel, defaultTypeOfDamage, estimate, rateMatrix);
        }

        /// <summary>
        /// Waits for the user's choice in a modal dialog before deciding the navigation.
        /// </summary>
        public override async Task<NavigationAction> ProcessBackButtonPressed(NavigationDirection navigationDirection)
        {
            var okClick = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Confirm Cancel",
                "Are you sure you want to cancel? Any unsaved changes will be lost.",
                "Yes", null, "No");

            // Only ButtonOne gives Proceed. Any other result, such as No, gives Cancel and keeps
            // the fragment and its unsaved edits on screen.
            return okClick == SelectedModalAlertViewButton.ButtonOne
                ? NavigationAction.Proceed
                : NavigationAction.Cancel;
        }

        /// <summary>
        /// Both accessors only forward to the base property, so this override changes no behaviour.
        /// </summary>
        public override bool UserVisibleHint
        {
            get
            {
                return base.UserVisibleHint;
            }
            set
            {
                base.UserVisibleHint = value;
            }
        }

        #region Fragment Boilerplate

        /// <summary>
        /// Sets no ViewModel, so code reached through this constructor sees a null ViewModel unless
        /// something else assigns one.
        /// </summary>
        public RepairOperation()
        {

        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Without this flag Android never calls OnCreateOptionsMenu or OnOptionsItemSelected
            // for this fragment, so the notes and photos items would not appear.
            HasOptionsMenu = true;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, so the action bar's up arrow is shown again after returning
            // from another screen.
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);

            // Re-runs photo setup each time the fragment resumes, for example after coming back
            // from the photo screen. It runs only when the command can execute and is skipped when
            // ViewModel is null.
            ViewModel?.SetupPhotosCommand.ExecuteIfCan();
        }
        #endregion

        #region Loading the Fragment

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // Uses the activity's menu inflater rather than the inflater parameter to add the
            // estimate details menu items.
            Activity.MenuInflater.Inflate(Resource.Menu.FragmentEstimateDetailsAction, menu);

            // FindItem returns null when the menu lacks the id. Only the photo item is checked
            // before use below.
            _notesButton = menu.FindItem(Resource.Id.notes);
            _photoButton = menu.FindItem(Resource.Id.photos);

            if (_photoButton != null)
            {
                _photoActionLayout =
                _photoButton.ActionView.FindViewById<RelativeLayout>(Resource.Id.repairoperation_photos_panel_action_layout);
                // Turns the action layout's Click event into an observable so that each tap
                // invokes NavigateToPhotoCommand. The subscription is added to
                // ControlBindings.Value and is released together with the other control bindings.
                Observable.FromEventPattern(
                        x => _photoActionLayout.Click += x,
                        x => _photoActionLayout.Click -= x)
                    .InvokeCommand(ViewModel, vm => vm.NavigateToPhotoCommand)
                    .DisposeWith(ControlBindings.Value);

                _photoCountBadge = _photoButton.ActionView.FindViewById<TextView>(Resource.Id.repairoperation_photos_panel_photo_count);
                // Sets the badge once, when the menu is built. For example, a PhotoCount of 3
                // shows "3", and a null ViewModel shows "0". Nothing here refreshes the badge
                // later.
                _photoCountBadge.Text = ViewModel?.PhotoCount.ToString() ?? "0";
            }

            // Shows the panel's short name as the title, or a null title when ViewModel is
            // missing.
            Activity.ActionBar.Title = ViewModel?.PanelShortName;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The notes item is handled here and returns true to mark it consumed. Every other
            // item falls through to the base handler.
            if (item.ItemId == Resource.Id.notes)
            {
                ViewModel.NavigateToNotesCommand.ExecuteIfCan();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Returns the cached view on later calls, so the widgets found in SetupUserInterface
            // stay the ones on screen instead of a new, unbound copy.
            if (_assignedView != null)
            {
                return _assignedView;
            }

            base.OnCreateView(inflater, container, savedInstanceState);
            _inflater = inflater;
            // Inflates with a null root, so the view is not attached to the container here and the
            // container's layout parameters are not applied to the layout's root.
            _assignedView = _inflater.Inflate(Resource.Layout.FragmentRepairOperation, null);

            return _assignedView;
        }

        protected override void SetupUserInterface(View view)
        {
            // Skips every lookup and style change below when UserInterfaceSetup is already true.
            if (UserInterfaceSetup)
            {
                return;
            }

            // Each lookup uses an id from the FragmentRepairOperation layout. FindViewById returns
            // null for an id that is not in that layout.
            _topGroup = view.FindViewById<RelativeLayout>(Resource.Id.repairoperation_group_top);
            _loading = view.FindViewById<ProgressBar>(Resource.Id.repairoperation_loading);

            _warningBanner = view.FindViewById<TextView>(Resource.Id.repairoperation_warning_banner);
            _clearDataButton = view.FindViewById<Button>(Resource.Id.repairoperation_clear_data_button);
            _noDamageMessage = view.FindViewById<TextView>(Resource.Id.repairoperation_message_nodamage);

            _typeOfDamageLabel = view.FindViewById<TextView>(Resource.Id.repairoperation_typeofdamage_label);
            _noDamageTypeButton = view.FindViewById<StateButton>(Resource.Id.repairoperation_typeofdamage_nodamage_button);
            _rentarelTypeButton = view.FindViewById<StateButton>(Resource.Id.repairoperation_typeofdamage_rentarel_button);
            _comboTypeButton = view.FindViewById<StateButton>(Resource.Id.repairoperation_typeofdamage_combo_button);
            _conventionalTypeButton = view.FindViewById<StateButton>(Resource.Id.repairoperation_typeofdamage_conventional_button);
            _noDamageLabel = view.FindViewById<TextView>(Resource.Id.repairoperation_nodamage_label);
            _rentarelGroup = view.FindViewById<RelativeLayout>(Resource.Id.repairoperation_rentarel_group);
            _severityLayout = view.FindViewById<LinearLayout>(Resource.Id.repairoperation_size_selector_group);
            _sizeLabel = view.FindViewById<TextView>(Resource.Id.repairoperation_size_label);

            _sizeDimeButton = view.FindViewById<Button>(Resource.Id.repairoperation_size_dime_button);
            _sizeNklButton = view.FindViewById<Button>(Resource.Id.repairoperation_size_nkl_button);
            _sizeQtrButton = view.FindViewById<Button>(Resource.Id.repairoperation_size_qtr_button);
            _sizeHalfButton = view.FindViewById<Button>(Resource.Id.repairoperation_size_half_button);
            _oversizeLabel = view.FindViewById<TextView>(Resource.Id.repairoperation_oversize_label);
            _oversize = view.FindViewById<EditText>(Resource.Id.repairoperation_oversize_edittext);
            _oversizePlusButton = view.FindViewById<Button>(Resource.Id.repairoperation_oversize_plus_button);
            _oversizeMinusButton = view.FindViewById<Button>(Resource.Id.repairoperation_oversize_minus_button);
            _rentarelPriceOverrideLabel = view.FindViewById<TextView>(Resource.Id.repairoperation_pdro_label);
            _rentarelPriceOverride = view.FindViewById<EditText>(Resource.Id.repairoperation_pdro_edittext);
            _discountRENTARELRepairsLabel = view.FindViewById<TextView>(Resource.Id.repairoperation_rentarel_discount_label);
            _discountRENTARELRepairs = view.FindViewById<EditText>(Resource.Id.repairoperation_rentarel_description_edittext);
            _discountRentarelRepairsGroup = view.FindViewById<RelativeLayout>(Resource.Id.repairoperation_upper_group);
            _rentarelPercentage = view.FindViewById<StateButton>(Resource.Id.repairoperation_rentarel_percentage_button);
            _rentarelDollars = view.FindViewById<StateButton>(Resource.Id.repairoperation_rentarel_dollars_button);

            _addOnLabel = view.FindViewById<TextView>(Resource.Id.repairoperation_ri_addition_label);
            _addOnList = view.FindViewById<ListView>(Resource.Id.repairoperation_list_addition);
            _riLabel = view.FindViewById<TextView>(Resource.Id.repairoperation_ri_label);
            _riList = view.FindViewById<ListView>(Resource.Id.repairoperation_ri_list);
            _addCustomRIOperationButton = view.FindViewById<Button>(Resource.Id.repairoperation_addcustomri_button);
            _replGroup = view.FindViewById<RelativeLayout>(Resource.Id.repairoperation_repl_group);
            _replLabel = view.FindViewById<TextView>(Resource.Id.repairoperation_repl_label);
            _replList = view.FindViewById<ListView>(Resource.Id.repairoperation_repl_list);
            _replButton = view.FindViewById<Button>(Resource.Id.repairoperation_repl_button);

            _addCustomREPLOperationButton = view.FindViewById<Button>(Resource.Id.repairoperation_addcustomrepl_button);

            _conventionalGroup = view.FindViewById<RelativeLayout>(Resource.Id.repairoperation_conventional_group);
            _repairPanelLabel = view.FindViewById<TextView>(Resource.Id.repairoperation_conventional_label);

            _blendSwitch = view.FindViewById<Switch> (Resource.Id.repairoperation_blend_switch);

            _bodyLabor = view.FindViewById<EditText>(Resource.Id.repairoperation_body_edittext);
            _bodyLaborMinusButton = view.FindViewById<Button>(Resource.Id.repairoperation_body_minus_button);
            _bodyLaborPlusButton = view.FindViewById<Button>(Resource.Id.repairoperation_body_plus_button);
            _paintLabor = view.FindViewById<EditText>(Resource.Id.repairoperation_paint_edittext);
            _paintLaborMinusButton = view.FindViewById<Button>(Resource.Id.repairoperation_paint_minus_button);
            _paintLaborPlusButton = view.FindViewById<Button>(Resource.Id.repairoperation_paint_plus_button);
            _halfPaintLaborLabel = view.FindViewById<TextView>(Resource.Id.repairoperation_halfpaint_label);
			// Converts the shared MidGray value to a native Android colour before tinting the
			// half-paint label.
			_halfPaintLaborLabel.SetTextColor(ValroNix.MobileCore.Values.Colors.MidGray.ToNative());

			_sublGroup = view.FindViewById<RelativeLayout>(Resource.Id.repairoperation_subl_group);
            _sublLabel = view.FindViewById<TextView>(Resource.Id.repairoperation_subl_label);
            _sublButton = view.FindViewById<Button>(Resource.Id.repairoperation_subl_button);
            _done = view.FindViewById<Button>(Resource.Id.repairoperation_done);

            _price = view.FindViewById<TextView>(Resource.Id.repairoperation_price);
            _scrollView = view.FindViewById<ScrollView>(Resource.Id.repairoperation_scrollview);
            
            // The four damage-type buttons and the percentage and dollars buttons share one look:
            // white fill with no border when normal, and orange fill when highlighted.
            _noDamageTypeButton.StylizeButtonNormal = _rentarelTypeButton.StylizeButtonNormal = _comboTypeButton.StylizeButtonNormal = _conventionalTypeButton.StylizeButtonNormal = _rentarelPercentage.StylizeButtonNormal = _rentarelDollars.StylizeButtonNormal = ButtonThemes.StylizeButtonWhiteFillNoBorder;
            _noDamageTypeButton.StylizeButtonHighlighted = _rentarelTypeButton.StylizeButtonHighlighted = _comboTypeButton.StylizeButtonHighlighted = _conventionalTypeButton.StylizeButtonHighlighted = _rentarelPercentage.StylizeButtonHighlighted = _rentarelDollars.StylizeButtonHighlighted = ButtonThemes.StylizeButtonOrangeFill;
            
            // On API level 21 or lower, forces black text on the clear-data button, the price and
            // the done button.
            if ((int)Android.OS.Build.VERSION.SdkInt <= 21)
            {
                _clearDataButton.SetTextColor(Android.Graphics.Color.Black);
                _price.SetTextColor(Android.Graphics.Color.Black);
                _done.SetTextColor(Android.Graphics.Color.Black);
            }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Kept from the first OnCreateView call, together with the cached view.
        /// </summary>
        private LayoutInflater _inflater;

        private IMenuItem _notesButton;
        /// <summary>
        /// Null when the inflated menu has no photos item, in which case the badge and action
        /// layout stay unset.
        /// </summary>
        private IMenuItem _photoButton;
        /// <summary>
        /// Badge inside the photos action view that shows the photo count.
        /// </summary>
        private TextView _photoCountBadge;
        /// <summary>
        /// Clickable area of the photos action view that leads to the photo screen.
        /// </summary>
        private RelativeLayout _photoActionLayout;

        private RelativeLayout _discountRentarelRepairsGroup;

        // Severity selection layout
        private LinearLayout _severityLayout;

        private RelativeLayout _topGroup;
        private RelativeLayout _rentarelGroup;
        private RelativeLayout _replGroup;
        private RelativeLayout _conventionalGroup;
        private RelativeLayout _sublGroup;
        private ProgressBar _loading;
        private ScrollView _scrollView;

        private TextView _warningBanner;
        private TextView _typeOfDamageLabel;
        private TextView _noDamageMessage;
        private TextView _sizeLabel;
        private TextView _oversizeLabel;
        private TextView _rentarelPriceOverrideLabel;
        private TextView _discountRENTARELRepairsLabel;

        private TextView _addOnLabel;
        private TextView _riLabel;
        private TextView _replLabel;
        private TextView _repairPanelLabel;
        private TextView _paintLaborLabel;
        private TextView _sublLabel;
        private TextView _price;
        private TextView _halfPaintLaborLabel;
        private TextView _noDamageLabel;

        private EditText _oversize;
        private EditText _rentarelPriceOverride;
        private EditText _discountRENTARELRepairs;
        private EditText _bodyLabor;
        private EditText _paintLabor;

        private Button _clearDataButton;
        private Button _replButton;
        private Button _sizeDimeButton;
        private Button _sizeNklButton;
        private Button _sizeQtrButton;
        private Button _sizeHalfButton;
        private Button _oversizePlusButton;
        private Button _oversizeMinusButton;
        private Button _addCustomRIOperationButton;
        private Button _addCustomREPLOperationButton;
        private Button _sublButton;
        private Button _done;
        private Button _bodyLaborPlusButton;
        private Button _bodyLaborMinusButton;
        private Button _paintLaborPlusButton;
        private Button _paintLaborMinusButton;

        /// <summary>
        /// Buttons that switch between highlighted and normal styles, assigned in
        /// SetupUserInterface.
        /// </summary>
        private StateButton _noDamageTypeButton;
        private StateButton _rentarelTypeButton;
        private StateButton _comboTypeButton;
        private StateButton _conventionalTypeButton;
        private StateButton _rentarelPercentage;
        private StateButton _rentarelDollars;

        private ListView _addOnList;
        private ListView _riList;
        private ListView _replList;

        private Switch _blendSwitch;

        /// <summary>
        /// Readonly and created with the fragment, so each instance keeps these two containers for
        /// its whole lifetime.
        /// </summary>
        private readonly CompositeDisposable _severityDisposables = new CompositeDisposable();
        private readonly CompositeDisposable _discountDisposables = new CompositeDisposable();

        /// <summary>
        /// Root view from the first inflation. Once set, OnCreateView hands back this same
        /// instance.
        /// </summary>
        private View _assignedView;

        #endregion
    }
}
