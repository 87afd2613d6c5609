/*
 * Android fragment screen for creating a replacement part line on an estimate, with a ReactiveUI
 * view model holding the part's fields. The widgets must be assigned in SetupUserInterface before
 * BindControls uses them. BindControls ties those widgets to the view model through bindings that
 * are all disposed through ControlBindings.Value. The save menu item starts the view model's
 * SaveCommand, and an emission from its NavigateBackCommand pops this fragment off the back stack.
 */
namespace ValroNix.Droid.Fragments.Estimate
{
    using System;
    using System.Reactive.Linq;
    using ReactiveUI;
    using Android.OS;
    using Android.Views;
#pragma warning disable CS0618 // Type or member is obsolete
    using Android.Widget;
#pragma warning restore CS0618 // Type or member is obsolete
    using ValroNix.MobileCore.ViewModels.RepairOperation;
    using EightBot.BigBang.Droid.Fragments;
    using EightBot.BigBang.Droid.Extensions;
    using EightBot.BigBang.Extensions;

    public class ReplPartCreate : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Estimates.ReplPartCreate>
    {
#pragma warning disable CS0618 // Type or member is obsolete
        private ProgressBar loading;
        private TextView bodyRateHours;
        private TextView paintRateHours;
        private TextView perPartCost;
        private EditText name;
        private EditText bodyLaborHours;
        private EditText paintLaborHours;
        private EditText quantity;
        private EditText price;
        private Spinner selectATemplate;
        private Button bodyLaborHoursDecrease;
        private Button bodyLaborHoursIncrease;
        private Button paintLaborHoursDecrease;
        private Button paintLaborHoursIncrease;
#pragma warning restore CS0618 // Type or member is obsolete
        /// <summary>
        /// Builds the view model from the estimate, the item and replacement-operation ids, the
        /// part list offered as templates and the list that the saved result is meant to update.
        /// </summary>
        public ReplPartCreate(ValroNix.MobileCore.ViewModels.Estimates.Estimate estimate , int estimateItemId, int repairOperationReplId, ReactiveList<Part> parts, ReactiveList<REPLItem> replListToUpdate)
        {
            ViewModel = new ValroNix.MobileCore.ViewModels.Estimates.ReplPartCreate(estimate, estimateItemId, repairOperationReplId, parts,replListToUpdate);
        }

        /// <summary>
        /// Android needs a parameterless constructor to recreate fragments, and this one leaves
        /// ViewModel unset.
        /// </summary>
        public ReplPartCreate()
        {
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Enabling the options menu here is what makes Android call OnCreateOptionsMenu, which
            // adds the save action.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate(Resource.Menu.save_action_bar, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            switch (item.ItemId)
            {
                // The save item is always reported as handled, even when loading blocks the save,
                // so it never falls through to the base handler.
                case Resource.Id.itemOk:
                    {
                        // Save runs only while IsLoading is not true, so repeated taps during a
                        // save do not start another one.
                        if(this.ViewModel.IsLoading != true)
                        {
                            ViewModel.SaveCommand.ExecuteIfCan();
                        }


                        return true;
                    }
            }

            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.repl_part_create, null);
            // The base call comes after inflation and its result is ignored, so the inflated
            // layout is always the view returned.
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        protected override void SetupUserInterface(View view)
        {
            loading = view.FindViewById<ProgressBar>(Resource.Id.listView1);
            selectATemplate = view.FindViewById<Spinner>(Resource.Id.author);
            name = view.FindViewById<EditText>(Resource.Id.name);
            quantity = view.FindViewById<EditText>(Resource.Id.quantity);
            price = view.FindViewById<EditText>(Resource.Id.price);
            bodyLaborHours = view.FindViewById<EditText>(Resource.Id.bodyLaborHours);
            bodyLaborHoursDecrease = view.FindViewById<Button>(Resource.Id.bodyLaborHoursDecrease);
            bodyLaborHoursIncrease = view.FindViewById<Button>(Resource.Id.bodyLaborHoursIncrease);
            paintLaborHours = view.FindViewById<EditText>(Resource.Id.paintLaborHours);
            paintLaborHoursDecrease = view.FindViewById<Button>(Resource.Id.paintLaborHoursDecrease);
            paintLaborHoursIncrease = view.FindViewById<Button>(Resource.Id.paintLaborHoursIncrease);
            bodyRateHours = view.FindViewById<TextView>(Resource.Id.bodyRateHours);
            paintRateHours = view.FindViewById<TextView>(Resource.Id.paintRateHours);
            perPartCost = view.FindViewById<TextView>(Resource.Id.perPartCost);
        }

        protected override void BindControls()
        {
            // The action bar title follows the view model's Title one way, while name, quantity,
            // price and both labor-hour boxes below use two-way bindings so typed text reaches the
            // view model.
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.Description, c => c.name.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.Quantity, c => c.quantity.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.PriceField, c => c.price.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.LaborHoursField, c => c.bodyLaborHours.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.PaintLaborHoursField, c => c.paintLaborHours.Text)
                .DisposeWith(ControlBindings.Value);

            // Labor rates come from the estimate and are display-only.
            this.OneWayBind(ViewModel, vm => vm.Estimate.LaborRate, c => c.bodyRateHours.Text)
                .DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.Estimate.PaintLaborRate, c => c.paintRateHours.Text)
               .DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.PerPartCostFormatted, c => c.perPartCost.Text)
                .DisposeWith(ControlBindings.Value);


            // The template spinner lists ViewModel.Parts by Description and stores both the picked
            // part and its Id. Its match predicate returns false while SelectedPartId is null, so
            // no item counts as selected until an id is set. Changes to SelectedPartId are passed
            // in as an observable.
            selectATemplate.Bind(ViewModel.Parts,
                     x =>
                     {
                         ViewModel.SelectedPartId = x.Id;
                         ViewModel.SelectedPart = x;
                     },
                     x => { if (!ViewModel.SelectedPartId.HasValue) return false; return x.Id.Equals(ViewModel.SelectedPartId.Value); },
                     x => x.Description,
                     this.WhenAnyValue(x => x.ViewModel.SelectedPartId),
                     "Template")
                     .DisposeWith(ControlBindings.Value);

            bodyLaborHoursIncrease.Events().Click
               .ObserveOn(RxApp.MainThreadScheduler)
               .Subscribe(_ =>
               {
                   // The button reads the numeric LaborHours, adds or subtracts 0.1, clamps at
                   // zero and writes the string to LaborHoursField, which the two-way binding
                   // pushes into the EditText. For example, at 0.05 a decrease gives -0.05, which
                   // Math.Max turns into 0, so the field shows "0".
                   ViewModel.LaborHoursField = Math.Max(this.ViewModel.LaborHours + 0.1, 0.0).ToString();
               }).DisposeWith(ControlBindings.Value);

            bodyLaborHoursDecrease.Events().Click
              .ObserveOn(RxApp.MainThreadScheduler)
              .Subscribe(_ =>
              {
                  ViewModel.LaborHoursField = Math.Max(this.ViewModel.LaborHours - 0.1, 0.0).ToString();
              }).DisposeWith(ControlBindings.Value);

            paintLaborHoursIncrease.Events().Click
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ =>
            {
                // Same stepping as the body hours, applied to PaintLaborHours and
                // PaintLaborHoursField.
                ViewModel.PaintLaborHoursField = Math.Max(this.ViewModel.PaintLaborHours + 0.1, 0.0).ToString();
            }).DisposeWith(ControlBindings.Value);

            paintLaborHoursDecrease.Events().Click
              .ObserveOn(RxApp.MainThreadScheduler)
              .Subscribe(_ =>
              {
                  ViewModel.PaintLaborHoursField = Math.Max(this.ViewModel.PaintLaborHours - 0.1, 0.0).ToString();
              }).DisposeWith(ControlBindings.Value);


            // Activity indicator
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .Subscribe(isLoading =>
                {
                    // WhenAnyValue also emits the current value when subscribed, so this runs once
                    // during binding and again on every loading change. The keyboard is hidden
                    // each time.
                    this.DismissKeyboard();
                    loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(this.ControlBindings.Value);

            // Handle view model navigation
            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand).Subscribe(operation =>
            {
                // WhenAnyObservable follows whichever NavigateBackCommand the current view model
                // exposes, and each emission removes this fragment from the back stack.
                this.FragmentManager.PopBackStack();
            })
                .DisposeWith(this.ControlBindings.Value);
        }
     }
}
