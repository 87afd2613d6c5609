/*
 * Shows how an estimate's commission is split among techs and passes the user's input to a
 * CommissionList view model, while reacting to that view model's state. The view model is created
 * either by the estimate-id constructor or in OnCreate from the id stored in Arguments; OnCreate
 * then runs LoadCommand, and OnResume runs UpdateCountsCommand. SetupUserInterface caches the
 * widgets, and BindControls wires them to the view model, adding every subscription to
 * ControlBindings. Menu items run view-model commands, and the view model's command observables
 * drive navigation to other fragments and the confirmation and error dialogs.
 */
using System;
using System.Linq;

using Android.Views;
using Android.Widget;

using ReactiveUI;
using System.Reactive.Linq;
using ValroNix.Droid.AdapterViews.Commissions;
using ValroNix.MobileCore.Values;
using Android.Support.V4.App;
using ValroNix.MobileCore.ViewModels.Commissions;
using EightBot.BigBang.Droid.Views;
using Acr.UserDialogs;
using ValroNix.Droid.Activities;
using Android.OS;
using ValroNix.MobileCore.ViewModels.Techs;
using ValroNix.MobileCore.ViewModels.Vehicles;
using EightBot.BigBang.Extensions;
using Splat;

namespace ValroNix.Droid.Fragments.Commissions
{
	public class CommissionList : EightBot.BigBang.Droid.Fragments.SupportFragmentBase<ValroNix.MobileCore.ViewModels.Commissions.CommissionList>
	{
		private ProgressBar _loading;
		private ToggleButton _byEstimate;
		private ToggleButton _byPanel;
		private ToggleButton _gross;
		private ToggleButton _net;
		private CheckBox _splitEvenly;
		private TextView _commissionRemaining;
		private ListView _listView;
		private ReactiveListAdapter<CommissionTech> _listAdapter;
		private LinearLayout _paymentTypeSelection;

		/// <summary>
		/// Bundle key shared by the id constructor and OnCreate. Keeping the id in Arguments lets
		/// OnCreate rebuild the view model when Android recreates the fragment through the
		/// parameterless constructor.
		/// </summary>
		private const string EstimateIdKey = "estimateId";

		/// <summary>
		/// The parameterless constructor leaves ViewModel unset; OnCreate rebuilds it from the
		/// arguments before executing LoadCommand on it.
		/// </summary>
		public CommissionList(int estimateId)
		{
			ViewModel = new MobileCore.ViewModels.Commissions.CommissionList(estimateId);
			var args = new Bundle();
			args.PutInt(EstimateIdKey, estimateId);
			Arguments = args;
		}

		/// <summary>
		/// Needed for Android's own re-instantiation. ViewModel stays null here until OnCreate
		/// reads the id from Arguments.
		/// </summary>
		public CommissionList()
		{
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			base.OnCreateOptionsMenu(menu, inflater);

			Activity.MenuInflater.Inflate(Resource.Menu.commission_list_menu, menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Returning true marks the item as handled; any other id falls through to the base.
			switch (item.ItemId)
			{
				case Resource.Id.UnassignTechs:
					ViewModel.TryUnassignTechsCommand.Execute(null);
					return true;
				case Resource.Id.Save:
					ViewModel.SaveCommand.Execute(null);
					return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		public override void OnPrepareOptionsMenu(IMenu menu)
		{
			var save = menu.FindItem(Resource.Id.Save);

			base.OnPrepareOptionsMenu(menu);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.Fragment_CommissionList, null);

			base.OnCreateView(inflater, container, savedInstanceState);

			return view;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// A view model already set by the id constructor is kept. The line below requires one
			// of the two paths to have produced a view model.
			if (ViewModel == null && Arguments != null && Arguments.ContainsKey(EstimateIdKey))
			{
				ViewModel = new MobileCore.ViewModels.Commissions.CommissionList(Arguments.GetInt(EstimateIdKey));
			}

			ViewModel.LoadCommand.Execute(null);
		}

		public override void OnResume()
		{
			base.OnResume();

			// Set on each resume so the fragment's menu callbacks take part while it is shown.
			HasOptionsMenu = true;

			// Runs on every return to the front, such as after the panel or estimate fragment is
			// popped.
			ViewModel.UpdateCountsCommand.Execute(null);
		}

		protected override void SetupUserInterface(View view)
		{
			_loading = view.FindViewById<ProgressBar>(Resource.Id.Loading);
			_byEstimate = view.FindViewById<ToggleButton>(Resource.Id.ByEstimate);
			_byPanel = view.FindViewById<ToggleButton>(Resource.Id.ByPanel);

			_gross = view.FindViewById<ToggleButton>(Resource.Id.Gross);
			_net = view.FindViewById<ToggleButton>(Resource.Id.Net);

			_splitEvenly = view.FindViewById<CheckBox>(Resource.Id.SplitEvenly);
			_commissionRemaining = view.FindViewById<TextView>(Resource.Id.CommissionRemaining);

			_listView = view.FindViewById<ListView>(Resource.Id.ListView);

			_paymentTypeSelection = view.FindViewById<LinearLayout>(Resource.Id.PaymentTypeSelection);

			//cancel button is keeping the spacing on the left hand side so moved these two lines to here.
			Activity.ActionBar.SetHomeButtonEnabled(false);
			// OnDestroy turns both settings back on when the fragment goes away.
			Activity.ActionBar.SetDisplayHomeAsUpEnabled(false);
		}

		public override void OnDestroy()
		{
			Activity.ActionBar.SetHomeButtonEnabled(true);
			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			base.OnDestroy();
		}

		protected override void BindControls()
		{
			// The adapter builds one CommissionTechView per item in CommissionTechs. The field is
			// kept so item clicks can look up the tapped item by position.
			_listView.Bind(_listAdapter = new ReactiveListAdapter<CommissionTech>(
				ViewModel.CommissionTechs,
				(viewModel, parent) => new CommissionTechView(viewModel, Activity, parent))).DisposeWith(ControlBindings);

			this.WhenAnyValue(x => x.ViewModel.DisplayPaymentTypeSelection).ObserveOn(RxApp.MainThreadScheduler).Subscribe(visible =>
			{
				// Gone rather than Invisible, so the hidden row takes no layout space.
				_paymentTypeSelection.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
			}).DisposeWith(ControlBindings);

			// Bindings
			this.OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title).DisposeWith(ControlBindings);
			// The IsLoading subscription also writes _splitEvenly.Enabled, so whichever emits last
			// sets the checkbox state.
			this.OneWayBind(ViewModel, vm => vm.SplitEvenlyEnabled, vc => vc._splitEvenly.Enabled).DisposeWith(ControlBindings);
			this.Bind(ViewModel, vm => vm.IsSplitEvenly, vc => vc._splitEvenly.Checked).DisposeWith(ControlBindings);
			this.OneWayBind(ViewModel, vm => vm.DisplayRemaining, vc => vc._commissionRemaining.Text).DisposeWith(ControlBindings);

			this.WhenAnyValue(x => x.ViewModel.CommissionTechCount, x => x.ViewModel.RemainingIsZero).ObserveOn(RxApp.MainThreadScheduler).Subscribe(x =>
			{
				// Rebuilding the menu calls OnCreateOptionsMenu and OnPrepareOptionsMenu again,
				// whenever the tech count or the zero-remaining state changes.
				Activity.InvalidateOptionsMenu();
			}).DisposeWith(ControlBindings);

			// Appearance bindings
			this.WhenAnyValue(x => x.ViewModel.RemainingIsZero).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isZero =>
			{
				// Green normal text when nothing is left to assign, red italic otherwise.
				if(isZero)
				{
					_commissionRemaining.SetTextColor(Colors.AlertGreen.ToNative());
					_commissionRemaining.SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
				}
				else
				{
					_commissionRemaining.SetTextColor(Colors.AlertRed.ToNative());
					_commissionRemaining.SetTypeface(null, Android.Graphics.TypefaceStyle.Italic);
				}
			}).DisposeWith(ControlBindings);

			// Logical bindings
			_byEstimate.Events().CheckedChange.ObserveOn(RxApp.MainThreadScheduler).Subscribe(args =>
			{
				// Only checking writes the index (0 for estimate, 1 for panel); unchecking is
				// ignored. Together with the CommissionTypeIndex subscription, the two toggles
				// behave like radio buttons.
				if (args.IsChecked)
				{
					ViewModel.CommissionTypeIndex = 0;
				}
			}).DisposeWith(ControlBindings);
			_byPanel.Events().CheckedChange.ObserveOn(RxApp.MainThreadScheduler).Subscribe(args =>
			{
				if (args.IsChecked)
				{
					ViewModel.CommissionTypeIndex = 1;
				}
			}).DisposeWith(ControlBindings);

			_gross.Events().CheckedChange.ObserveOn(RxApp.MainThreadScheduler).Subscribe(args =>
			{
				if (args.IsChecked)
				{
					ViewModel.PaymentTypeIndex = 0;
				}
			}).DisposeWith(ControlBindings);
			// Payment index: 0 is gross and 1 is net, mirroring the commission-type pair.
			_net.Events().CheckedChange.ObserveOn(RxApp.MainThreadScheduler).Subscribe(args =>
			{
				if (args.IsChecked)
				{
					ViewModel.PaymentTypeIndex = 1;
				}
			}).DisposeWith(ControlBindings);


			// Example: checking ByPanel sets the index to 1, and this handler then unchecks
			// ByEstimate. That uncheck event is ignored by its handler, so the update does not
			// loop. Any index other than 1, such as 0, checks ByEstimate.
			this.WhenAnyValue(x => x.ViewModel.CommissionTypeIndex).ObserveOn(RxApp.MainThreadScheduler).Subscribe(commissionType =>
			{
				_byPanel.Checked = commissionType == 1;
				_byEstimate.Checked = !_byPanel.Checked;
			}).DisposeWith(ControlBindings);

			// Any index other than 1 leaves Gross checked and Net unchecked.
			this.WhenAnyValue(x => x.ViewModel.PaymentTypeIndex).ObserveOn(RxApp.MainThreadScheduler).Subscribe(paymentType =>
			{
				_net.Checked = paymentType == 1;
				_gross.Checked = !_net.Checked;
			}).DisposeWith(ControlBindings);

			_listView.Events().ItemClick.ObserveOn(RxApp.MainThreadScheduler).Subscribe(args =>
			{
				// A null item, or one that is not a CommissionTech, at that position ends the
				// handler without action.
				var commissionTech = _listAdapter[args.Position] as CommissionTech;

				if (commissionTech == null)
				{
					return;
				}

				commissionTech.ViewCommissionCommand.Execute(null);
			}).DisposeWith(ControlBindings);

			// Navigation
			this.WhenAnyObservable(x => x.ViewModel.ViewCommissionPanelCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(commissionTech =>
			{
				// The panel fragment receives the panels held by the other techs, looked up by
				// this tech's account id.
				var unavailablePanels = ViewModel.GetUnavailablePanels(commissionTech.AccountId);
				var fragment = new CommissionPanelListContainer(ViewModel.Estimate, commissionTech, ViewModel.EstimateItems, unavailablePanels);

				SwitchToFragment(fragment);
			}).DisposeWith(ControlBindings);

			this.WhenAnyObservable(x => x.ViewModel.ViewCommissionEstimateCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(commissionTech =>
			{
				// Calculate the percent available from the other techs.
				var available = ViewModel.GetUnavailableEstimateCommissionPercent(commissionTech.AccountId);

				// A missing TotalPrice is passed as 0.0. The fourth argument is the inverse of
				// IsSplitEvenly.
				var fragment = new CommissionEstimate(commissionTech, ViewModel.Estimate.TotalPrice.HasValue ? ViewModel.Estimate.TotalPrice.Value : 0.0, available, !ViewModel.IsSplitEvenly, ViewModel.IsEstimateOwner);

				SwitchToFragment(fragment);
			}).DisposeWith(ControlBindings);

			this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
			{
				// Removes only the top back-stack entry.
				FragmentManager.PopBackStack();
			}).DisposeWith(ControlBindings);

			this.WhenAnyObservable(x => x.ViewModel.NavigateBackToTechEstimateListCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
			{
				// HACK: For whatever reason this has to be run synchronously or it dismisses the 
				// fragment, then presents it an additional time after 1-2 seconds.
				FragmentManager.PopBackStackImmediate();
				// The second call removes the next entry as well, so two back-stack entries are
				// popped in all.
				FragmentManager.PopBackStackImmediate();
			}).DisposeWith(ControlBindings);

			this.WhenAnyObservable(x => x.ViewModel.TryUnassignTechsCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async _ =>
			{
				// The menu item runs TryUnassignTechsCommand, and its output arrives here. Only a
				// Right result goes on to run UnassignTechsCommand; any other result leaves the
				// assignments as they are.
				var result = await ModalAlertDialog.ShowModalAlertViewAsync(
					Activity, "Unassign Techs", "Are you sure you want to remove all tech assignments from this estimate?",
					"Unassign",
					null,
					Strings.Common_Cancel);

				if (result == EightBot.BigBang.Droid.Enums.SelectedModalAlertViewButton.Right)
				{
					ViewModel.UnassignTechsCommand.Execute(null);
				}
			}).DisposeWith(ControlBindings);

			// Save commission results to model.
			this.WhenAnyObservable(x => x.ViewModel.SaveCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async success =>
			{
				// SaveCommand yields a success flag, and a successful save shows nothing.
				if (!success)
				{
					await ModalAlertDialog.ShowModalAlertViewAsync(Activity, Strings.Alert_SaveFailed, Strings.AlertMessage_NetworkErrorCheckConnection, Strings.Common_Ok);
				}
			}).DisposeWith(ControlBindings);

			this.WhenAnyValue(x => x.ViewModel.IsLoading).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isLoading =>
			{
				// Disables gross, net and split-evenly while loading. The commission-type toggles
				// are controlled separately by CommissionTypeEnabled.
				_loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
				_net.Enabled = !isLoading;
				_gross.Enabled = !isLoading;
				_splitEvenly.Enabled = !isLoading;
			}).DisposeWith(ControlBindings);

			this.WhenAnyValue(x => x.ViewModel.CommissionTypeEnabled).ObserveOn(RxApp.MainThreadScheduler).Subscribe(enabled =>
			{
				_byEstimate.Enabled = enabled;
				_byPanel.Enabled = enabled;
			}).DisposeWith(ControlBindings);
		}
	}
}
