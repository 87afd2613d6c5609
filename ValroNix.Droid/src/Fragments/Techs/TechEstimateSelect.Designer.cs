using System;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Acr.UserDialogs;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.Droid.FloatLabeledEditText;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using ValroNix.Droid.AdapterViews.Techs;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Techs;
using ValroNix.Droid.Views;

namespace ValroNix.Droid.Fragments.Techs
{
	public class TechEstimateSelect : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Techs.TechEstimateSelect>
	{
		IMenuItem _next;
		ProgressBar _progressBar;
		TextView _instructions;
		FloatLabeledEditText _searchBar;
		PagedListView _listView;
		View _listViewFooter;
		private ReactiveListAdapter<SelectableViewModel<EstimateListSummary>> _listAdapter;

		public TechEstimateSelect(ValroNix.MobileCore.ViewModels.Account techAccount) : this()
		{
			ViewModel = new ValroNix.MobileCore.ViewModels.Techs.TechEstimateSelect(techAccount);
			// The tech account lives only in memory, so the instance is retained when the activity
			// is re-created.
			RetainInstance = true;
		}

		public TechEstimateSelect()
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.FragmentTechEstimateSelect, null);
			base.OnCreateView(inflater, container, savedInstanceState);

			return view;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			ViewModel.LoadCommand.Execute(null);
		}

		public override void OnResume()
		{
			base.OnResume();

			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			HasOptionsMenu = true;

			if (_listView != null && _listViewFooter != null)
			{
				_listView.RemoveFooterView(_listViewFooter);
			}
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			base.OnCreateOptionsMenu(menu, inflater);
			Activity.MenuInflater.Inflate(Resource.Menu.Next, menu);
			_next = menu.FindItem(Resource.Id.next);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.next:
					ViewModel.NavigateToVerificationCommand.Execute(null);
					return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		protected override void SetupUserInterface(View view)
		{
			_progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
			_instructions = view.FindViewById<TextView>(Resource.Id.instructions);
			_instructions.Text = "Select the estimates for which you would like to assign Techs.";
			_searchBar = view.FindViewById<FloatLabeledEditText>(Resource.Id.actionBarSearch);
			_listView = view.FindViewById<PagedListView>(Resource.Id.list);

			var inflater = Activity.GetSystemService("layout_inflater") as LayoutInflater;
			if (inflater != null)
			{
				_listViewFooter = inflater.Inflate(Resource.Layout.ListViewFooter, null).DisposeWith(ControlReferences);
				_listView.AddFooterView(_listViewFooter);
			}
		}

		protected override void BindControls()
		{
			this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);
			this.Bind(ViewModel, vm => vm.Filter, vc => vc._searchBar.Text).DisposeWith(ControlBindings.Value);
			_listView.Bind((_listAdapter = new ReactiveListAdapter<SelectableViewModel<EstimateListSummary>>((IReadOnlyReactiveList<SelectableViewModel<EstimateListSummary>>) ViewModel.FilteredEstimates, (viewModel, parent) => new TechEstimateSelectView(viewModel, Activity, parent), null))).DisposeWith(ControlBindings.Value);

			_listView.Events().ItemClick.ObserveOn(RxApp.MainThreadScheduler).Subscribe(itm =>
			{
				if (itm.Position >= _listAdapter.Count)
					return;
				var model = _listAdapter[itm.Position];
				model.IsSelected = !model.IsSelected;
			}).DisposeWith(ControlBindings.Value);

			//Observe when to turn on the footer spinner
			this.WhenAnyObservable(vc => vc._listView.LoadMoreItems)
				.Where(x => !ViewModel.IsLoading && !ViewModel.IsLoadingMore && !ViewModel.NextPageLoaded)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(args => ViewModel.LoadMoreEstimatesCommand.Execute(null))
				.DisposeWith(ControlBindings.Value);

			//Show or hide footer spinner
			this.WhenAnyValue(x => x.ViewModel.IsLoadingMore)
				.Where(x => _listViewFooter != null)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoadingMore =>
				{
					if (isLoadingMore)
					{
						_listView.AddFooterView(_listViewFooter);
					}
					else
					{
						_listView.RemoveFooterView(_listViewFooter);
					}
				})
				.DisposeWith(ControlBindings.Value);

			// Load failure
			this.WhenAnyObservable(vc => vc.ViewModel.LoadCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async success =>
				{
					if (!success)
						await ModalAlertDialog.ShowModalAlertViewAsync(Activity,
							Strings.Alert_LoadFailed,
							Strings.AlertMessage_NetworkErrorCheckConnection,
							Strings.Common_Ok);
				})
				.DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(vc => vc.ViewModel.NavigateToVerificationCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ => SwitchToFragment(new TechVerification(ViewModel.TechAccount, ViewModel.SelectedEstimates.ToList())))
				.DisposeWith(ControlBindings.Value);

			this.WhenAnyValue(vc => vc.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoading => _progressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone)
				.DisposeWith(ControlBindings.Value);
		}
	}
}
