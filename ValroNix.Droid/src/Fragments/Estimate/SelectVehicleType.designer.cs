namespace ValroNix.Droid.Fragments.Estimate {
	using Android.Widget;
	using EightBot.BigBang.Droid.Extensions;
	using EightBot.BigBang.Extensions;
	using ValroNix.MobileCore.ViewModels.Estimates;
	using ReactiveUI;
	using System;
	using System.Linq;
	using System.Reactive.Linq;

	public class SelectVehicleType : EightBot.BigBang.Droid.Fragments.SupportFragmentBase<ValroNix.MobileCore.ViewModels.Operations.SelectVehicleType> {

		private Android.Widget.ListView VehicleTypes;

		private Android.Widget.ProgressBar loading;

		public SelectVehicleType(int estimateId) {
			this.ViewModel = new ValroNix.MobileCore.ViewModels.Operations.SelectVehicleType(estimateId, null);
		}

		public SelectVehicleType() {
		}

		public override void OnResume() {
			base.OnResume();
			this.Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			this.HasOptionsMenu = true;
			this.ViewModel.InitializeCommand.Execute(null);
		}

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState) {

			var view = inflater.Inflate(Resource.Layout.SelectVehicleType, null);
			base.OnCreateView(inflater, container, savedInstanceState);
			return view;
		}

		protected override void SetupUserInterface(Android.Views.View view) {
			this.VehicleTypes = view.FindViewById<Android.Widget.ListView>(Resource.Id.VehicleTypes);
			this.loading = view.FindViewById<Android.Widget.ProgressBar>(Resource.Id.loading);
		}

		protected override void BindControls() {
			this.OneWayBind(this.ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
				.DisposeWith(this.ControlBindings.Value);
			this.VehicleTypes.Bind(new ReactiveListAdapter<ValroNix.MobileCore.ViewModels.Vehicles.VehicleType>(this.ViewModel.VehicleTypes, ((ValroNix.MobileCore.ViewModels.Vehicles.VehicleType vm, Android.Views.ViewGroup parent) => {
				return new ValroNix.Droid.AdapterViews.Estimates.VehicleTypeView(vm, this.Activity, parent);
			}))).DisposeWith(this.ControlBindings.Value);
			this.ViewModel.NavigateToSelectPanel.ObserveOn(RxApp.MainThreadScheduler).Subscribe(((ValroNix.MobileCore.ViewModels.Estimates.Operation obj) => {
				this.SwitchToFragment(new Fragments.SelectVehiclePanel(this.ViewModel.EstimateId, null, obj, null), null, new System.Collections.Generic.KeyValuePair<string, object>[] {
				});
			})).DisposeWith(this.ControlBindings.Value);
			this.VehicleTypes.Events().ItemClick.ObserveOn(RxApp.MainThreadScheduler).Subscribe(((Android.Widget.AdapterView.ItemClickEventArgs e) => {
				var vm = this.ViewModel.VehicleTypes.ElementAtOrDefault(e.Position);
				if ((vm != null)) {
					this.ViewModel.VehicleTypeSelectedCommand.Execute(vm);
				}
			})).DisposeWith(this.ControlBindings.Value);
			this.WhenAnyValue(x => x.ViewModel.IsLoading).ObserveOn(RxApp.MainThreadScheduler).Subscribe(((bool isLoading) => {
				Utilities.DismissKeyboard(this);
				this.loading.Visibility = ((isLoading ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));
			})).DisposeWith(this.ControlBindings.Value);
		}
	}
}
