/*
 * Android fragment for editing a SUBL line of an estimate through a SublEdit view model, built by
 * the argument constructor from the estimate, item, panel and optional SUBL ids. The fragment
 * two-way binds the description, labor-hours and price text fields, and its plus and minus buttons
 * step labor hours by 0.1. A save menu item runs the view model's save command, and its
 * NavigateBackCommand pops the fragment off the back stack. All subscriptions are added to
 * ControlBindings, and InitializeCommand runs once a view model is present.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ReactiveUI;

namespace ValroNix.Droid.Fragments.RepairOperation
{
    public class RepairOperationSUBL : SupportFragmentBase<SublEdit>
    {
        ProgressBar loading;
        EditText name;
        EditText laborHours;
        EditText price;
        Button laborHoursDecrease;
        Button laborHoursIncrease;

        public RepairOperationSUBL(int estimateId, int estimateItemId, int vehiclePanelId, int? repairOperationSublId, SUBLItem sublItem)
        {
            ViewModel = new SublEdit(estimateId, estimateItemId, vehiclePanelId, repairOperationSublId, sublItem);
        }

        /// <summary>
        /// Leaves ViewModel unset; the initialize binding in BindControls waits for a non-null view
        /// model.
        /// </summary>
        public RepairOperationSUBL()
        {
        }

        public override void OnResume()
        {
            base.OnResume();
            // The up arrow and options menu are switched on each time the fragment resumes.
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate(Resource.Menu.menu_save, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_save:
                    // Runs the save only if the command can currently execute; otherwise the tap
                    // is still consumed.
                    ViewModel.SaveCommand.ExecuteIfCan();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated without a parent, so the container's layout parameters are
            // not applied to it.
            var view = inflater.Inflate(Resource.Layout.RepairOperationEdit_SUBL, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        protected override void SetupUserInterface(View view)
        {
            loading = view.FindViewById<ProgressBar>(Resource.Id.loading);

            name = view.FindViewById<EditText>(Resource.Id.name);
            laborHours = view.FindViewById<EditText>(Resource.Id.laborHours);
            laborHoursDecrease = view.FindViewById<Button>(Resource.Id.laborHoursDecrease);
            laborHoursIncrease = view.FindViewById<Button>(Resource.Id.laborHoursIncrease);
            price = view.FindViewById<EditText>(Resource.Id.price);
        }

        protected override void BindControls()
        {
            this
                .OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.Description, c => c.name.Text)
                .DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.LaborHoursField, c => c.laborHours.Text)
                .DisposeWith(ControlBindings);

            // The new value is computed from the parsed LaborHours and written back as text into
            // LaborHoursField, which also updates the bound EditText.
            laborHoursIncrease.Events().Click
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => ViewModel.LaborHoursField = Math.Max(ViewModel.LaborHours + 0.1, 0).ToString())
                .DisposeWith(ControlBindings);

            // The result is clamped at zero, e.g. 0.05 minus 0.1 gives -0.05, which becomes 0 and
            // the text "0".
            laborHoursDecrease.Events().Click
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => ViewModel.LaborHoursField = Math.Max(ViewModel.LaborHours - 0.1, 0).ToString())
                .DisposeWith(ControlBindings);

            this
                .Bind(ViewModel, vm => vm.PriceField, c => c.price.Text)
                .DisposeWith(ControlBindings);

            this
                .WhenAnyValue(c => c.ViewModel.IsLoading)
                .Subscribe(isLoading =>
                {
                    // The keyboard is dismissed whenever the loading flag changes, in both
                    // directions.
                    Utilities.DismissKeyboard(this);
                    loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings);

            this
                .WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
                .Subscribe(_ => FragmentManager.PopBackStack())
                .DisposeWith(ControlBindings);

            // Waits until ViewModel is non-null before invoking InitializeCommand.
            this
                .WhenAnyValue(x => x.ViewModel)
                .IsNotNull()
                .InvokeCommand(ViewModel, vm => vm.InitializeCommand)
                .DisposeWith(ControlBindings);
        }
    }
}
