/*
 * Shows a grouped, selectable list of estimates for a set of quote ids and hands the choice to the
 * view model. BindControls uses List and ProgressBar, so it depends on SetupUserInterface having
 * assigned them first. Each resume reloads the estimates, and the grouped adapter follows
 * VisibleEstimates. Row taps flip IsSelected on the tapped estimate. The menu's Done and Search
 * items run view model commands, and every subscription is disposed through ControlBindings.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Adapters;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.AdapterViews;
using ValroNix.Droid.AdapterViews.Estimates;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;
using ReactiveUI.Legacy;
using ViewModel = ValroNix.MobileCore.ViewModels.Quotes.EstimateSelectList;

namespace ValroNix.Droid.Fragments.Quotes
{
	public class EstimateSelectList 
		: SupportFragmentBase<ViewModel>
	{
		// A property, not a field: the command binding reads it through before the menu sets it.
		IMenuItem SearchButton { get; set; }
		IMenuItem DoneButton;
		ProgressBar ProgressBar;
		ListView List;

		GroupedReactiveListAdapter<EightBot.BigBang.ViewModel.GroupedViewModelBase<SelectableEstimate>, EightBot.BigBang.ViewModel.GroupedViewModelBase<SelectableEstimate>, SelectableEstimate> ListAdapter;

		public EstimateSelectList(List<int> quoteIds)
		{
			ViewModel = new ViewModel(quoteIds);
		}

		public EstimateSelectList()
		{
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.FragmentQuotesEstimateSelect, null);
			base.OnCreateView (inflater, container, savedInstanceState);
			return view;
		}

		public override void OnResume ()
		{
			base.OnResume ();

			Activity.ActionBar.SetDisplayHomeAsUpEnabled (true);
			// Setting HasOptionsMenu here is what makes Android call the menu callbacks below.
			HasOptionsMenu = true;

			// This runs on every resume, so returning to the fragment reloads the estimates.
			ViewModel.LoadEstimatesCommand.Execute (null);
		}

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			Activity.MenuInflater.Inflate (Resource.Menu.Estimate, menu);

			SearchButton = menu.FindItem (Resource.Id.EstimateMenuSearch);
			DoneButton = menu.FindItem (Resource.Id.EstimateMenuDone);

			base.OnCreateOptionsMenu (menu, inflater);
		}

		public override void OnPrepareOptionsMenu (IMenu menu)
		{
			base.OnPrepareOptionsMenu (menu);

			// This runs each time the menu is prepared, so the search item stays hidden even
			// though FilterCommand is bound to it.
			SearchButton.SetVisible (false);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			// Done and Search consume the event by returning true, and any other item id falls
			// through to the base handler.
			switch (item.ItemId) {
				case Resource.Id.EstimateMenuDone:
					ViewModel.DoneCommand.Execute (null);
					return true;
				case Resource.Id.EstimateMenuSearch:
					ViewModel.FilterCommand.Execute (null);
					return true;
			}

			return base.OnOptionsItemSelected (item);
		}

		protected override void SetupUserInterface (View view)
		{
			ProgressBar = view.FindViewById<ProgressBar> (Resource.Id.FragmentProgress);
			List = view.FindViewById<ListView> (Resource.Id.EstimationsList);
		}

		protected override void BindControls ()
		{
			// The adapter is kept in a field so the click handler can look up rows by position.
			// Group headers are built as SectionHeaderView, rows as SelectableEstimateView, and
			// GroupTitle labels each section.
			List.Bind (ListAdapter = new GroupedReactiveListAdapter<EightBot.BigBang.ViewModel.GroupedViewModelBase<SelectableEstimate>, EightBot.BigBang.ViewModel.GroupedViewModelBase<SelectableEstimate>, SelectableEstimate> (
				ViewModel.VisibleEstimates,				
				x => ( EightBot.BigBang.ViewModel.GroupedViewModelBase<SelectableEstimate> )x,
				x => x.Items,
				( EightBot.BigBang.ViewModel.GroupedViewModelBase<SelectableEstimate> viewModel, ViewGroup parent ) => new SectionHeaderView<SelectableEstimate>( viewModel, this.Activity, parent ),
				( SelectableEstimate viewModel, ViewGroup parent ) => new SelectableEstimateView( viewModel, this.Activity, parent ),
				null,
				null,
				x => x.GroupTitle
				));

			this.OneWayBind (ViewModel, x => x.Title, x => x.Activity.ActionBar.Title).DisposeWith (ControlBindings.Value);

			this
				.BindCommand (ViewModel, x => x.FilterCommand, x => x.SearchButton)
				.DisposeWith (ControlBindings.Value);

			// Each time NavigateBackCommand emits, the fragment pops itself off the back stack, on
			// the main thread where fragment transactions must run.
			this.WhenAnyObservable (x => x.ViewModel.NavigateBackCommand)
				.ObserveOn (RxApp.MainThreadScheduler)
				.Subscribe (_ => FragmentManager.PopBackStack ())
				.DisposeWith (ControlBindings.Value);

			List
				.Events ()
				.ItemClick
				.ObserveOn (RxApp.MainThreadScheduler)
				.Subscribe (args => {
					var position = args.Position;
					// The position is the adapter's, so it can be translated to an item directly.
					// Toggling is skipped when the adapter gives null for the position.
					var item = ListAdapter[ position ];

					if (item != null)
						item.IsSelected = !item.IsSelected;
				})
				.DisposeWith (ControlBindings.Value);

			// The progress bar is shown while loading and is otherwise Gone, which takes no layout
			// space.
			this
				.WhenAnyValue( x => x.ViewModel.IsLoading )
				.ObserveOn( RxApp.MainThreadScheduler )
				.Subscribe( isLoading => ProgressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone )
				.DisposeWith( ControlBindings.Value );
		}
	}
}
