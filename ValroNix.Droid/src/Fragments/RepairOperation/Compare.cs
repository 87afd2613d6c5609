/*
 * Creates a new part price comparison for a vehicle panel, or edits an existing one, through a
 * RepairOperationCompare view model. Passing no comparison model to the constructor means a new
 * comparison is being created. OnCreate starts InitializeCommand, and the options menu supplies a
 * save item that executes SaveCommand. The fragment leaves only when a save reports success. While
 * the view model is loading, a progress bar is shown and the save item is disabled.
 */
using System;
using System.Reactive.Linq;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using EightBot.BigBang.Analytics;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using ValroNix.MobileCore.ViewModels.Estimates;
using EightBot.Droid.FloatLabeledEditText;
using ValroNix.Models;
using EightBot.BigBang.Droid.Views;
using Akavache;

namespace ValroNix.Droid.Fragments.RepairOperation
{
	public class Compare : SupportFragmentBase<RepairOperationCompare>
	{
		ProgressBar           loading;
		Spinner               partType;
		FloatLabeledEditText  partPrice;
		TextView              description;
		Switch                isInternal;
		TextView              compareNote;

		IMenuItem             saveButton;

		/// <summary>
		/// rentarelCompareModel is null when a new comparison is being created rather than an existing
		/// one edited.
		/// </summary>
		public Compare(int estimateId, int estimateItemId, int vehiclePanelId, string panelName, RENTARELCompareModel rentarelCompareModel = null) {
			ViewModel = new RepairOperationCompare(estimateId, estimateItemId, vehiclePanelId, panelName, rentarelCompareModel);
		}

		public Compare() {}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			HasOptionsMenu = true;
			// Load data here, which maintains the data while the view is destroyed (i.e. rotation,
			// or backgrounding the app)
			ViewModel.InitializeCommand.Execute(null);
		}

		public override void OnResume()
		{
			base.OnResume();
			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.RepairOperationCompare, null);
			base.OnCreateView(inflater, container, savedInstanceState);
			return view;
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) {
			Activity.MenuInflater.Inflate(Resource.Menu.RepairOperationAddEditCompareMenu, menu);
			base.OnCreateOptionsMenu(menu, inflater);
			// The save item is kept so the IsLoading subscription can enable or disable it, and it
			// stays null until this menu has been created.
			saveButton = menu.FindItem(Resource.Id.SaveButtonMenu);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) {
			// Selecting save only executes the command and consumes the event. Leaving the screen
			// happens in the SaveCommand subscription in BindControls.
			case Resource.Id.SaveButtonMenu:
				// Save Data
				ViewModel.SaveCommand.Execute(null);
				return true;
			default:
				return base.OnOptionsItemSelected (item);
			}
		}

		protected override void SetupUserInterface(View view)
		{
			partType         = view.FindViewById<Spinner>(Resource.Id.CompareSpinnerPartType);
			partPrice        = view.FindViewById<FloatLabeledEditText>(Resource.Id.CompareEditPartPrice);
			description      = view.FindViewById<TextView>(Resource.Id.CompareEditDescription);
			isInternal       = view.FindViewById<Switch>(Resource.Id.CompareEditIsInternal);
			compareNote      = view.FindViewById<TextView>(Resource.Id.CompareEditCompareNote);
			loading          = view.FindViewById<ProgressBar>(Resource.Id.CompareLoading);
		}

		protected override void BindControls()
		{
			// The view model's Title is pushed one way into the action bar title.
			this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
				.DisposeWith(ControlBindings.Value);
			
			// Part price and the internal switch are bound two ways so edits flow back into the
			// view model, while description and note are display only.
			this.Bind(ViewModel, vm => vm.PartPriceField, c => c.partPrice.Text)
				.DisposeWith(ControlBindings.Value);
			
			this.OneWayBind(ViewModel, vm => vm.Description, c => c.description.Text)
				.DisposeWith(ControlBindings.Value);
			
			this.Bind(ViewModel, vm => vm.Internal, c => c.isInternal.Checked)
				.DisposeWith(ControlBindings.Value);
			
			this.OneWayBind(ViewModel, vm => vm.CompareNote, c => c.compareNote.Text)
				.DisposeWith(ControlBindings.Value);
			
			// The spinner lists PartTypesForDisplay and labels each entry with its Name. Picking
			// an entry writes PartType, and the entry equal to PartType is shown as selected. The
			// item list is refreshed whenever PartTypesForDisplay is replaced.
			partType.Bind(ViewModel.PartTypesForDisplay, 
								x => ViewModel.PartType = x, 
								x => x == ViewModel.PartType, 
					x => x.Name, 
								this.WhenAnyValue(x => x.ViewModel.PartTypesForDisplay), 
								"Part Type")
				.DisposeWith (ControlBindings.Value);
			
			// SaveCommand yields a bool. On true the keyboard is dismissed and the fragment pops
			// off the back stack, and on false the form stays open with its entered values.
			this.WhenAnyObservable(x => x.ViewModel.SaveCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(success =>
				{
					if (success)
					{
						Utilities.DismissKeyboard(this);
						FragmentManager.PopBackStack();
					}
				})
				.DisposeWith (ControlBindings.Value);
			
			// While loading, the progress bar is visible and the save item is disabled with
			// reduced alpha. Both revert when IsLoading turns false, and the keyboard is dismissed
			// on every change.
			this.WhenAnyValue(x => x.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoading => {
					Utilities.DismissKeyboard(this);
					loading.Visibility = isLoading ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
					saveButton.SetEnabledWithAlpha(!isLoading);
				})
				.DisposeWith (ControlBindings.Value);
		}
	}
}
