/*
 * Shows the add-ons available for one estimate item in a list, driven by a RepairOperationAddOns
 * view model. The ids it needs are passed to the constructor and also copied into the fragment's
 * Arguments, so a fragment created through the parameterless constructor can rebuild the same view
 * model in OnCreate before loading starts. SetupUserInterface looks up the controls, and
 * BindControls connects them to the view model. Bindings are disposed through ControlBindings and
 * control references through ControlReferences.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using ReactiveUI;
using System.Reactive.Linq;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using System.Reactive;
using ValroNix.Models;
using ValroNix.Droid.AdapterViews.RepairOperations;
using ValroNix.MobileCore.ViewModels.Estimates;

namespace ValroNix.Droid.Fragments.RepairOperation {
	public class AddOn : SupportFragmentBase<RepairOperationAddOns>
	{
		ProgressBar loading;
		ListView listView;

		/// <summary>
		/// The ids go into Arguments as well as into the view model, so OnCreate can rebuild the
		/// view model when the fragment was created through the parameterless constructor.
		/// </summary>
		public AddOn(int estimateId, int estimateItemId, int? repairOperationAddId) {
			ViewModel = new RepairOperationAddOns (estimateId, estimateItemId, repairOperationAddId, true);
			var args = new Bundle();
			args.PutInt("estimateId", estimateId);
			args.PutInt("estimateItemId", estimateItemId);
			// The add id is written only when present, and OnCreate reads a missing key back as
			// null rather than 0.
			if (repairOperationAddId.HasValue)
				args.PutInt("repairOperationAddId", repairOperationAddId.Value);
			Arguments = args;
		}

		public AddOn() {}

		public override void OnCreate(Bundle savedInstanceState) {
			// The view model is rebuilt only when none exists yet, so an instance made by the ids
			// constructor is kept.
			if (ViewModel == null && Arguments != null) {
				var args = Arguments;
				ViewModel = new RepairOperationAddOns (args.GetInt("estimateId"), args.GetInt("estimateItemId"),
					args.ContainsKey("repairOperationAddId") ? (int?)args.GetInt("repairOperationAddId") : null, true);
			}
			base.OnCreate(savedInstanceState);
			HasOptionsMenu = true;
			// Load data here, which maintains the data while the view is destroyed (i.e. rotation,
			// or backgrounding the app)
			ViewModel.InitializeCommand.Execute(null);
		}

		public override void OnResume() {
			base.OnResume();
			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
		}

		public override void OnPause() {
			MaintainBindings = true;
			base.OnPause();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			var view = inflater.Inflate(Resource.Layout.RepairOperationAddAddon, null);
			base.OnCreateView(inflater, container, savedInstanceState);
			return view;
		}

		// See http://developer.android.com/training/implementing-navigation/lateral.html?dg=1#Fragment
		public override bool UserVisibleHint {
			get {
				return base.UserVisibleHint;
			}
			set {
				base.UserVisibleHint = value;
			}
		}
		#region Init
		protected override void SetupUserInterface(View view) {
			listView = view.FindViewById<ListView>(Resource.Id.AddOnListView).DisposeWith(ControlReferences.Value);
			loading = view.FindViewById<ProgressBar>(Resource.Id.AddOnLoadingBar).DisposeWith(ControlReferences.Value);

			var emptyTextView = view.FindViewById<TextView>(Resource.Id.EmptyTextViewAddOn);
			emptyTextView.Text = ValroNix.MobileCore.Values.Strings.RepairOperationAddOns_NoAddOns;
			// The list shows this text view whenever the adapter has no items.
			listView.EmptyView = emptyTextView;
		}

		protected override void BindControls() {
			// Each entry of AvailableAddOns is drawn by an AddOnsView built from that entry and
			// the host activity.
			listView.Bind(
				new ReactiveListAdapter<ValroNix.MobileCore.ViewModels.RateMatrix.AddOn>(
					ViewModel.AvailableAddOns,
					(viewModel, parent) => new AddOnsView(viewModel, Activity, parent))
			)
				.DisposeWith(ControlBindings.Value);

			// When the view model fires NavigateBackCommand, this fragment pops itself off the
			// back stack.
			ViewModel.NavigateBackCommand
				.Subscribe(_ => FragmentManager.PopBackStack())
				.DisposeWith(ControlBindings.Value);

			// IsLoading changes move to the main thread before any view is touched. Each change
			// dismisses the keyboard, and the progress bar is visible only while loading.
			this.WhenAnyValue(x => x.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoading => {
					Utilities.DismissKeyboard(this);
					loading.Visibility = isLoading ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
				})
				.DisposeWith (ControlBindings.Value);
		}
		#endregion
	}
}
