/*
 * Edits a part entry from a template spinner, a description, labor hours and read-only rate and
 * cost fields, then saves through the view model. The constructor builds the view model from the
 * estimate, two ids, the template parts and the list the save should update. BindControls links
 * the found widgets to view model properties. The step buttons change labor hours by 0.1 without
 * going below zero. IsLoading drives the progress bar, and NavigateBackCommand pops the fragment.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.ViewModel;
using ValroNix.Droid.AdapterViews.Estimates;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ReactiveUI;
using Splat;
using ValroNix.MobileCore.Extensions;
using EightBot.AnimExt.Droid;
using Android.Graphics;
using EightBot.BigBang.Extensions;

namespace ValroNix.Droid.Fragments.Estimate
{
    public class RiPartCreate : SupportFragmentBase<MobileCore.ViewModels.Estimates.RiPartCreate>
    {
        ProgressBar loading;

        TextView rateHours;
        TextView perPartCost;

        EditText name;
        EditText laborHours;

        Spinner selectATemplate;

        Button laborHoursDecrease;
        Button laborHoursIncrease;

        public RiPartCreate(
            MobileCore.ViewModels.Estimates.Estimate estimate,
            int estimateItemId,
            int repairOperationReplId,
            ReactiveList<Part> parts,
            ReactiveList<RIItem> replListToUpdate)
        {
            ViewModel = new MobileCore.ViewModels.Estimates.RiPartCreate(estimate, estimateItemId, repairOperationReplId, parts, replListToUpdate);
        }

        /// <summary>
        /// Android uses this constructor to recreate the fragment; it leaves ViewModel unset.
        /// </summary>
        public RiPartCreate()
        {
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // The options menu is enabled on each resume, so the save item is added once the
            // fragment is showing.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate(Resource.Menu.save_edit_menu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.save:
					// A save tap while the view model is loading is swallowed: it still returns
					// true, so the base handler never receives it.
					if (!ViewModel.IsLoading)
					{
						ViewModel.SaveCommand.ExecuteIfCan();
					}

                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflating with a null root skips the container's layout parameters; the framework
            // still attaches the returned view.
            var view = inflater.Inflate(Resource.Layout.RiPartCreate, null);

            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        protected override void SetupUserInterface(View view)
        {
            loading = view.FindViewById<ProgressBar>(Resource.Id.loading);

            selectATemplate = view.FindViewById<Spinner>(Resource.Id.selectATemplate);
            name = view.FindViewById<EditText>(Resource.Id.name);

            rateHours = view.FindViewById<TextView>(Resource.Id.rateHours);
            perPartCost = view.FindViewById<TextView>(Resource.Id.perPartCost);

            laborHours = view.FindViewById<EditText>(Resource.Id.laborHours);
            laborHoursDecrease = view.FindViewById<Button>(Resource.Id.laborHoursDecrease);
            laborHoursIncrease = view.FindViewById<Button>(Resource.Id.laborHoursIncrease);
        }

        protected override void BindControls()
        {
            // The view model's Title is written into the host Activity's action bar, not a view in
            // this layout.
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.Description, c => c.name.Text).DisposeWith(ControlBindings.Value);
            // The labor hours are bound as text, and the step buttons below write back to this
            // same field.
            this.Bind(ViewModel, vm => vm.LaborHoursField, c => c.laborHours.Text).DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.Estimate.LaborRateField, c => c.rateHours.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.PerPartCostFormatted, c => c.perPartCost.Text).DisposeWith(ControlBindings.Value);

            // Choosing a part sets both SelectedPartId and SelectedPart. The predicate marks the
            // row whose Id equals SelectedPartId, and nothing matches while it is null. Rows show
            // the part Description, and the spinner follows later SelectedPartId changes.
            selectATemplate.Bind(ViewModel.Parts,
                x =>
                {
                    ViewModel.SelectedPartId = x.Id;
                    ViewModel.SelectedPart = x;
                },
                x => ViewModel.SelectedPartId.HasValue && x.Id == ViewModel.SelectedPartId.Value,
                x => x.Description,
                this.WhenAnyValue(x => x.ViewModel.SelectedPartId),
                "Template",
                false,
                default(Color))
                .DisposeWith(ControlBindings.Value);

            laborHoursIncrease.Events().Click
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // The new value is the numeric LaborHours plus 0.1, clamped at zero and stored
                    // as text. For example, 1.5 becomes "1.6".
                    ViewModel.LaborHoursField = Math.Max(ViewModel.LaborHours + 0.1, 0).ToString();
                })
                .DisposeWith(ControlBindings.Value);

            laborHoursDecrease.Events().Click
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // The clamp keeps hours from going negative. For example, 0.05 minus 0.1 gives
                    // -0.05, which becomes "0".
                    ViewModel.LaborHoursField = Math.Max(ViewModel.LaborHours - 0.1, 0).ToString();
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .Subscribe(isLoading =>
                {
                    // The keyboard is hidden on every loading change, so a save started while
                    // typing clears the keyboard.
                    this.DismissKeyboard();
                    loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);

            // The fragment pops itself only when the view model signals navigation back, typically
            // after a save finishes.
            ViewModel.NavigateBackCommand.Subscribe(_ => FragmentManager.PopBackStack())
                .DisposeWith(ControlBindings.Value);
        }
    }
}
