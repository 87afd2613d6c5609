/*
 * Shows an editing screen for one replacement-part line item, keeping its part type, quantity,
 * price and body and paint labor hours in sync with a view model. The lifecycle methods inflate
 * the layout and the toolbar menu, SetupUserInterface looks up every widget, and BindControls
 * wires them up. Those bindings include text bindings, part-type highlighting, buttons that step
 * values up or down, and subscriptions that pop the fragment off the back stack. The Done and
 * Cancel menu items only execute view-model commands, and the screen closes when those commands
 * emit.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using Splat;
using ValroNix.MobileCore.Services;

namespace ValroNix.Droid.Fragments.Estimate
{
    public class ReplPartEdit : SupportFragmentBase<MobileCore.ViewModels.Estimates.ReplPartEdit>
    {   
        /// <summary>
        /// Widget references are null until SetupUserInterface assigns them, so BindControls
        /// depends on that lookup having run first.
        /// </summary>
        private Button _oemButton;
        private Button _aimButton;
        private Button _recyButton;
        private Button _quantityPlus;
        private Button _quantityMinus;
        private Button _bodyLaborHoursPlus;
        private Button _bodyLaborHoursMinus;
        private Button _paintLaborHoursPlus;
        private Button _paintLaborHoursMinus;
        private TextView _quantityLabel;
        private TextView _priceLabel;
        private TextView _bodyLaborHoursLabel;
        private TextView _paintLaborHoursLabel;
        private EditText _quantityField;
        private EditText _priceField;
        private EditText _bodyLaborHoursField;
        private EditText _paintLaborHoursField;


        /// <summary>
        /// Android recreates fragments through a parameterless constructor; this path leaves
        /// ViewModel unset.
        /// </summary>
        public ReplPartEdit() : base()
        {
        }

        /// <summary>
        /// Builds the view model around the item being edited.
        /// </summary>
        public ReplPartEdit(REPLItem replItem)
        {
            ViewModel = new MobileCore.ViewModels.Estimates.ReplPartEdit(replItem);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this flag Android does not call OnCreateOptionsMenu, so the Done and Cancel
            // actions would not appear.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Passes false for attachToRoot because the fragment manager adds the returned view to
            // the container itself.
            return inflater.Inflate(Resource.Layout.i_repair_operation_repl_part_edit, container, false);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            ((Activity)Activity).MenuInflater.Inflate(Resource.Menu.action_toolbar, menu);
        }

        /// <summary>
        /// Returning true marks the Done or Cancel selection as handled. Any other item falls
        /// through to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_done:
                    {
                        // This does not close the screen. The DoneCommand subscription in
                        // BindControls pops the back stack once the command emits.
                        ViewModel.DoneCommand.ExecuteIfCan();
                        return true;
                    }
                case Resource.Id.action_cancel:
                    {
                        ViewModel.CancelCommand.ExecuteIfCan();
                        return true;
                    }
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Resolves each widget from the inflated layout by its resource id.
        /// </summary>
        protected override void SetupUserInterface(View view)
        {
            _oemButton = view.FindViewById<Button>(Resource.Id.partTypeOEMButton);
            _aimButton = view.FindViewById<Button>(Resource.Id.partTypeAMButton);
            _recyButton = view.FindViewById<Button>(Resource.Id.partTypeRecyButton);

            _quantityLabel = view.FindViewById<TextView>(Resource.Id.partQtyTextView);
            _quantityField = view.FindViewById<EditText>(Resource.Id.partQtyText);
            _quantityPlus = view.FindViewById<Button>(Resource.Id.partQtyPlusButton);
            _quantityMinus = view.FindViewById<Button>(Resource.Id.partQtyMinusButton);
            
            _priceLabel = view.FindViewById<TextView>(Resource.Id.partPriceTextView);
            _priceField = view.FindViewById<EditText>(Resource.Id.partPriceText);

            _bodyLaborHoursLabel = view.FindViewById<TextView>(Resource.Id.partLaborTextView);
            _bodyLaborHoursField = view.FindViewById<EditText>(Resource.Id.partLaborText);
            _bodyLaborHoursPlus = view.FindViewById<Button>(Resource.Id.partLaborPlusButton);
            _bodyLaborHoursMinus = view.FindViewById<Button>(Resource.Id.partLaborMinusButton);

            _paintLaborHoursLabel = view.FindViewById<TextView>(Resource.Id.paintLaborTextView);
            _paintLaborHoursField = view.FindViewById<EditText>(Resource.Id.paintLaborText);
            _paintLaborHoursPlus = view.FindViewById<Button>(Resource.Id.paintLaborPlusButton);
            _paintLaborHoursMinus = view.FindViewById<Button>(Resource.Id.paintLaborMinusButton);
            
        }

        protected override void BindControls()
        {
            // Shows the edited item's name as the action bar title; this binding is one-way, so
            // the title never writes back.
            this.OneWayBind(ViewModel, x => x.ReplItemInProgress.Name, x => x.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);

            // Two-way text bindings, so typing into the quantity or price box updates the item and
            // model changes refresh the box.
            this.Bind(ViewModel, x => x.ReplItemInProgress.Quantity, x => x._quantityField.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, x => x.ReplItemInProgress.Price, x => x._priceField.Text).DisposeWith(ControlBindings.Value);
            
            // Labor hours are bound through the view model's text properties rather than directly
            // to the item's numeric hours.
            this.Bind(ViewModel, x => x.LaborHoursField, x => x._bodyLaborHoursField.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, x => x.PaintHoursField, x => x._paintLaborHoursField.Text).DisposeWith(ControlBindings.Value);
            
            // Highlights the selected part type. All three buttons are reset to white first, then
            // the matching one turns orange. For example, "A/M" leaves only the aftermarket button
            // orange, and an unrecognised or null value leaves all three white.
            this.WhenAnyValue(x => x.ViewModel.ReplItemInProgress.PartType).ObserveOn(RxApp.MainThreadScheduler).Subscribe(partType =>
            {
                _oemButton.SetBackgroundColor(ValroNix.MobileCore.Values.Colors.White.ToNative());
                _aimButton.SetBackgroundColor(ValroNix.MobileCore.Values.Colors.White.ToNative());
                _recyButton.SetBackgroundColor(ValroNix.MobileCore.Values.Colors.White.ToNative());
                if(partType == "OE")
                {
                    _oemButton.SetBackgroundColor(ValroNix.MobileCore.Values.Colors.Orange.ToNative());
                    return;
                }
                else if (partType == "A/M")
                {
                    _aimButton.SetBackgroundColor(ValroNix.MobileCore.Values.Colors.Orange.ToNative());
                    return;
                }
                else if (partType == "RECY")
                {
                    _recyButton.SetBackgroundColor(ValroNix.MobileCore.Values.Colors.Orange.ToNative());
                    return;
                }
            }).DisposeWith(ControlBindings);

            // The part-type buttons only set the string on the item, and the subscription above
            // repaints the highlight in response.
            _oemButton.Events().Click.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                ViewModel.ReplItemInProgress.PartType = "OE";

            }).DisposeWith(ControlBindings.Value);

            _aimButton.Events().Click.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                ViewModel.ReplItemInProgress.PartType = "A/M";

            }).DisposeWith(ControlBindings.Value);

            _recyButton.Events().Click.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                ViewModel.ReplItemInProgress.PartType = "RECY";

            }).DisposeWith(ControlBindings.Value);

            _quantityPlus.Events().Click.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                ViewModel.ReplItemInProgress.Quantity = Math.Max((ViewModel.ReplItemInProgress.Quantity + 1), 0);

            }).DisposeWith(ControlBindings.Value);

            // Clamps at zero, so pressing minus at quantity 0 computes -1 and stores 0.
            _quantityMinus.Events().Click.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                ViewModel.ReplItemInProgress.Quantity = Math.Max((ViewModel.ReplItemInProgress.Quantity - 1), 0);

            }).DisposeWith(ControlBindings.Value);

            // Each step reads the item's numeric hours, adds or subtracts 0.1, clamps at zero, and
            // writes the result as text into the field property bound to the edit box. For
            // example, 0.05 hours minus one step gives -0.05, which clamps to 0 and becomes "0".
            _bodyLaborHoursPlus.Events().Click.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                ViewModel.LaborHoursField = (Math.Max((ViewModel.ReplItemInProgress.LaborHours + 0.1), 0)).ToString();

            }).DisposeWith(ControlBindings.Value);

            _bodyLaborHoursMinus.Events().Click.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                ViewModel.LaborHoursField = (Math.Max((ViewModel.ReplItemInProgress.LaborHours - 0.1), 0)).ToString();
            }).DisposeWith(ControlBindings.Value);

            _paintLaborHoursPlus.Events().Click.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                ViewModel.PaintHoursField = (Math.Max((ViewModel.ReplItemInProgress.PaintLaborHours + 0.1), 0)).ToString();

            }).DisposeWith(ControlBindings.Value);

            // Paint hours use the same read-step-clamp-format pattern as body hours, but with
            // PaintLaborHours and PaintHoursField.
            _paintLaborHoursMinus.Events().Click.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                ViewModel.PaintHoursField = (Math.Max((ViewModel.ReplItemInProgress.PaintLaborHours - 0.1), 0)).ToString();

            }).DisposeWith(ControlBindings.Value);

            // Closes the screen whenever DoneCommand produces a result, so execution triggered
            // from the menu leads here.
            this.WhenAnyObservable(vc => vc.ViewModel.DoneCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                FragmentManager.PopBackStack();
            }).DisposeWith(ControlBindings.Value);

            // Cancel closes the screen the same way Done does.
            this.WhenAnyObservable(x => x.ViewModel.CancelCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                FragmentManager.PopBackStack();
            }).DisposeWith(ControlBindings.Value);

            // Runs InitializeCommand for the current view model and again whenever ViewModel is
            // replaced. This comes after the other subscriptions, so they are already listening
            // when initialization changes values.
            this.WhenAnyValue(x => x.ViewModel)
                .ObserveOn(RxApp.MainThreadScheduler)
                .InvokeCommand(ViewModel, vm => vm.InitializeCommand)
                .DisposeWith(ControlBindings);
        }
    }
}
