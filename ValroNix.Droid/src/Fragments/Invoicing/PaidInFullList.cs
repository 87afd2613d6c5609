/*
 * Shows the view model's AllInvoices as a paged, tappable list with a search box, and wires
 * Android menu, scroll, tap and keyboard events to the view model's commands. The constructor
 * creates the view model, OnCreate starts the first load, and BindControls connects the controls
 * found in SetupUserInterface to view model properties and commands. The progress bar, the search
 * frame and the options menu follow view model state. Every subscription is added to
 * ControlBindings, and each UI update is observed on the main thread scheduler.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ValroNix.Droid.AdapterViews.Invoicing;
using ValroNix.Droid.Extensions;
using ValroNix.Droid.Views;
using ValroNix.MobileCore.ViewModels.Invoicing;

using ReactiveUI;

using EightBot.BigBang;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Extensions;


namespace ValroNix.Droid.Fragments.Invoicing
{
	public class PaidInFullList : SupportFragmentBase<MobileCore.ViewModels.Invoicing.PaidInFullList>
	{
		#region Private Variables
		private ProgressBar _progressBar;
		private PagedListView _listView;
		private ReactiveListAdapter<InvoiceSummary> _listViewAdapter;
		private FrameLayout _searchBoxFrame;
		private EditText _searchBox;
		private ImageView _searchClear;
		#endregion

		#region Constructors
		public PaidInFullList()
		{
			// The view model exists from construction, so OnCreate can run LoadCommand and the
			// bindings can read it.
			ViewModel = new MobileCore.ViewModels.Invoicing.PaidInFullList();
		}
		#endregion

		#region Public
		/// <summary>
		/// The search menu is inflated with the activity's MenuInflater, not the inflater passed
		/// in.
		/// </summary>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			((Activity)Activity).MenuInflater.Inflate(Resource.Menu.search, menu);

			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.search:
					ViewModel.ToggleFilterCommand.Execute(null);
					// Returning true marks the item as handled, so base handling runs only for
					// other item ids.
					return true;
				case Resource.Id.save:
					ViewModel.SaveCommand.Execute(null);
					return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Because no root is passed, the layout_* attributes on the XML root are not applied
			// against the container.
			var view = inflater.Inflate(Resource.Layout.PaidInFullList, null);

			// The result of the base call is discarded, and the inflated layout is returned
			// instead.
			base.OnCreateView(inflater, container, savedInstanceState);

			return view;
		}
		
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The first load runs once per fragment creation, not on every resume.
			ViewModel.LoadCommand.Execute(null);
		}

		public override void OnResume()
		{
			base.OnResume();

			((Activity)Activity).ActionBar.SetDisplayHomeAsUpEnabled(true);

			HasOptionsMenu = true;
		}
		#endregion

		#region Protected
		protected override void SetupUserInterface(View view)
		{
			_progressBar    = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
			_searchBoxFrame = view.FindViewById<FrameLayout>(Resource.Id.search_box_frame);
			_searchBox      = view.FindViewById<EditText>(Resource.Id.search_box);
			_searchClear    = view.FindViewById<ImageView>(Resource.Id.search_clear);
			_listView       = view.FindViewById<PagedListView>(Resource.Id.lvCommon);
		}
		
		protected override void BindControls()
		{
			// The adapter is kept in a field so that ItemClick can map a row position back to its
			// InvoiceSummary.
			_listView.Bind(_listViewAdapter = new ReactiveListAdapter<InvoiceSummary>(
				ViewModel.AllInvoices,
				(viewModel, parent) => new SelectableInvoiceView(viewModel, Activity, parent)));

			this.WhenAnyObservable(x => x._listView.LoadMoreItems)
				.Where(x => !ViewModel.IsLoading && !ViewModel.IsLoadingMore && !ViewModel.NextPageLoaded)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(args => ViewModel.LoadMoreInvoicesCommand.Execute(null))
				.DisposeWith(ControlBindings);

			this.OneWayBind(ViewModel, x => x.Title, x => x.Activity.ActionBar.Title)
				.DisposeWith(ControlBindings);

			_listView.Events()
				.ItemClick
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(args =>
				{
					// Only a non-null row's AcceptCommand runs.
					var item = _listViewAdapter[args.Position];

					if (item != null)
					{
						item.AcceptCommand.Execute(null);
					}
				}).DisposeWith(ControlBindings);

			// This subscription is added to ControlBindings, so it ends when the other bindings
			// are disposed.
			this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
			    .ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ => FragmentManager.PopBackStackImmediate())
				.DisposeWith(ControlBindings);

			this.WhenAnyValue(x => x.ViewModel.SelectedInvoiceCount)
				.ObserveOn(RxApp.MainThreadScheduler)
			    .Subscribe(count => Activity.InvalidateOptionsMenu())
				.DisposeWith(ControlBindings);

			this.WhenAnyValue(x => x.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoading =>
				{
					_progressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
				}).DisposeWith(ControlBindings);

			// EditorAction is raised for every IME action, and only Search hides the keyboard and
			// reloads, using the filter text bound two-way below.
			Observable.FromEventPattern<EventHandler<TextView.EditorActionEventArgs>, TextView.EditorActionEventArgs>(x => _searchBox.EditorAction += x, x => _searchBox.EditorAction -= x)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Where(a => a.EventArgs.ActionId == ImeAction.Search)
				.Subscribe(_ =>
				{
					Utilities.DismissKeyboard((Activity)Activity);
					ViewModel.LoadCommand.Execute(null);
				}).DisposeWith(ControlBindings);

			// Touch is raised for every motion event of a gesture, and each event runs both
			// commands.
			Observable.FromEventPattern<EventHandler<View.TouchEventArgs>, View.TouchEventArgs>(x => _searchClear.Touch += x, x => _searchClear.Touch -= x)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
				{
					// Clearing runs only when the command can execute, but the reload runs
					// regardless.
					ViewModel.ClearSearchCommand.ExecuteIfCan();
					ViewModel.LoadCommand.Execute(null);
				}).DisposeWith(ControlBindings);

			this.Bind(ViewModel, vm => vm.SearchBarFilter, c => c._searchBox.Text)
				.DisposeWith(ControlBindings);

			this.WhenAnyValue(x => x.ViewModel.DisplaySearchBar)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(displaySearchBar =>
				{
					_searchBoxFrame.Visibility = displaySearchBar ? ViewStates.Visible : ViewStates.Gone;
				}).DisposeWith(ControlBindings);
		}
		#endregion
	}
}
