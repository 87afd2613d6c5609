/*
 * An Android fragment that shows a paged, searchable list of invoice summaries backed by the
 * invoicing view model. A constructor builds the view model. SetupUserInterface looks up the
 * widgets, and BindControls then wires them to view-model properties and commands, adding every
 * subscription to ControlBindings. The list is reloaded on resume, on the keyboard search action,
 * on the clear icon and on filter changes. Scrolling asks for more items only when no load is
 * running and the next page is not already loaded. An invoice id from the view model's view
 * command opens a screen chosen by the list type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Extensions;
using ValroNix.Droid.AdapterViews.Invoicing;
using ValroNix.Droid.Views;
using ValroNix.MobileCore.ViewModels.Invoicing;
using ReactiveUI;
using Splat;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.Extensions;

namespace ValroNix.Droid.Fragments.Invoicing
{
	public class InvoiceList : SupportFragmentBase<MobileCore.ViewModels.Invoicing.InvoiceList>
	{
		/// <summary>
		/// WhenAnyValue emits the current ShowOpenInvoicesOnly as soon as it is subscribed. This
		/// flag skips the reload for that first value, so binding alone does not add a load on top
		/// of the one OnResume starts.
		/// </summary>
		private bool _invoiceFilterInitialized;

		private ProgressBar ProgressBar;
		private PagedListView List;
		private ToggleButton ShowAllInvoices;
		private ToggleButton ShowOpenInvoices;
		private TextView OpenInvoicesAmount;
		private TextView LateInvoicesAmount;
		private FrameLayout SearchBoxFrame;
		private EditText SearchBox;
		private ImageView SearchClear;

		private IMenuItem PayInFull;

		private ReactiveListAdapter<InvoiceSummary> ListAdapter;

		public InvoiceList()
		{
			ViewModel = new MobileCore.ViewModels.Invoicing.InvoiceList();
		}

	    /// <summary>
	    /// Both defaults pass straight to the view model. The list type later decides which
	    /// fragment an opened invoice navigates to.
	    /// </summary>
	    public InvoiceList(IEnumerable<int> invoiceIds = null, InvoiceListType listType = InvoiceListType.Invoices)
	    {
	        ViewModel = new MobileCore.ViewModels.Invoicing.InvoiceList(invoiceIds, listType);
	    }

	    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_invoice_list, null);

			base.OnCreateView(inflater, container, savedInstanceState);

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			HasOptionsMenu = true;

			// Runs on every resume, so coming back from a details or edit screen refreshes the
			// list.
			ViewModel.LoadInvoicesCommand.Execute(null);
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			Activity.MenuInflater.Inflate(Resource.Menu.menu_invoicing, menu);

			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override void OnPrepareOptionsMenu(IMenu menu)
		{
			// Finds the item by position, not id, so the order of items in menu_invoicing decides
			// which item is gated on the owner-or-admin check. The IsOwnerOrAdmin subscription at
			// the end of BindControls makes this run again when the value changes.
			menu.GetItem(1).SetEnabled(ViewModel.IsOwnerOrAdmin);

			base.OnPrepareOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.MenuFilter:
					ViewModel.ToggleFilterCommand.Execute(null);
					return true;

				case Resource.Id.MenuPayInFull:
					ViewModel.PayInFullCommand.Execute(null);
					return true;

				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		protected override void SetupUserInterface(View view)
		{
			ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.POBarLoading);
			SearchBoxFrame = view.FindViewById<FrameLayout>(Resource.Id.InvoicingSearchBox);
			SearchBox = view.FindViewById<EditText>(Resource.Id.InvoicingSearchView);
			SearchClear = view.FindViewById<ImageView>(Resource.Id.InvoicingSearchClear);
			ShowAllInvoices = view.FindViewById<ToggleButton>(Resource.Id.InvoicingListFilterAll);
			ShowOpenInvoices = view.FindViewById<ToggleButton>(Resource.Id.InvoicingListFilterOpen);
			OpenInvoicesAmount = view.FindViewById<TextView>(Resource.Id.InvoicingAmountValue);
			LateInvoicesAmount = view.FindViewById<TextView>(Resource.Id.InvoicingLateAmountValue);
			LateInvoicesAmount.SetTextColor(Colors.AlertRed.ToNative());
			List = view.FindViewById<PagedListView>(Resource.Id.InvoicingListView);
		}

		protected override void BindControls()
		{
			this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings);

			this.OneWayBind(ViewModel, vm => vm.DisplayOpenInvoiceTotalPrice, c => c.OpenInvoicesAmount.Text).DisposeWith(ControlBindings);
			this.OneWayBind(ViewModel, vm => vm.DisplayLateInvoiceTotalPrice, c => c.LateInvoicesAmount.Text).DisposeWith(ControlBindings);
			this.Bind(ViewModel, vm => vm.SearchBarFilter, c => c.SearchBox.Text).DisposeWith(ControlBindings);

			// The adapter is kept in a field so the item-click handler can map a tapped position
			// back to its row view model.
			List.Bind(ListAdapter = new ReactiveListAdapter<InvoiceSummary>(ViewModel.AllInvoices, (viewModel, parent) => new InvoiceView(viewModel, Activity, parent)));

			// Drops load-more requests while a full load or a page load is running, or once the
			// next page is loaded, so one scroll burst cannot queue duplicate page requests.
			this.WhenAnyObservable(x => x.List.LoadMoreItems)
				.Where(x => !ViewModel.IsLoading && !ViewModel.IsLoadingMore && !ViewModel.NextPageLoaded)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(args => ViewModel.LoadMoreInvoicesCommand.Execute(null))
				.DisposeWith(ControlBindings);

			this.WhenAnyObservable(x => x.ViewModel.NavigateToPaidInFullCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ => SwitchToFragment(new PaidInFullList()))
				.DisposeWith(ControlBindings);

		    this.WhenAnyValue(c => c.ViewModel.DisplaySearchBar)
		        .ObserveOn(RxApp.MainThreadScheduler)
		        .Subscribe(displaySearchBar => SearchBoxFrame.Visibility = displaySearchBar ? ViewStates.Visible : ViewStates.Gone)
		        .DisposeWith(ControlBindings);

            // The two toggles act as a pair. Checking All sets the flag to false, and unchecking
            // it sets it to true. The open toggle below does the opposite, and the
            // ShowOpenInvoicesOnly subscription then writes the matching Checked state back to
            // both toggles.
            ShowAllInvoices.Events().CheckedChange
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args => ViewModel.ShowOpenInvoicesOnly = !args.IsChecked)
                .DisposeWith(ControlBindings);

            ShowOpenInvoices.Events().CheckedChange
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args => ViewModel.ShowOpenInvoicesOnly = args.IsChecked)
                .DisposeWith(ControlBindings);

			Observable.FromEventPattern<EventHandler<TextView.EditorActionEventArgs>, TextView.EditorActionEventArgs>(
					x => SearchBox.EditorAction += x, x => SearchBox.EditorAction -= x)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Where(a => a.EventArgs.ActionId == Android.Views.InputMethods.ImeAction.Search)
				.Subscribe(_ =>
				{
					Utilities.DismissKeyboard(Activity);
					ViewModel.LoadInvoicesCommand.Execute(null);
				})
				.DisposeWith(ControlBindings);

			// The clear icon reacts to touch events, not clicks. ExecuteIfCan runs the clear only
			// when the command allows it, but the reload runs either way.
			Observable.FromEventPattern<EventHandler<View.TouchEventArgs>, View.TouchEventArgs>(x => SearchClear.Touch += x, x => SearchClear.Touch -= x)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
				{
					ViewModel.ClearSearchCommand.ExecuteIfCan();
					ViewModel.LoadInvoicesCommand.Execute(null);
				})
				.DisposeWith(ControlBindings);

			// Example: the first value false checks All, unchecks Open, skips the load and sets
			// the flag. A later true checks Open, unchecks All and reloads with the new filter.
			this.WhenAnyValue(c => c.ViewModel.ShowOpenInvoicesOnly)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(showOpenInvoicesOnly =>
				{
					ShowOpenInvoices.Checked = showOpenInvoicesOnly;
					ShowAllInvoices.Checked = !ShowOpenInvoices.Checked;

					if (_invoiceFilterInitialized)
					{
						ViewModel.LoadInvoicesCommand.Execute(null);
					}

					_invoiceFilterInitialized = true;
				})
				.DisposeWith(ControlBindings);

			List.Events().ItemClick
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(args =>
				{
					var viewModel = ListAdapter[args.Position];

				    // A position with no row view model is ignored instead of throwing.
				    if (viewModel == null)
				        return;

					viewModel.ViewInvoiceCommand.Execute(null);
				})
				.DisposeWith(ControlBindings);

			// Each full load resets the paged list's last-item tracking, so load-more detection
			// starts over for the new result set.
			this.WhenAnyObservable(x => x.ViewModel.LoadInvoicesCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(x => List.ResetPreviousLastItem())
				.DisposeWith(ControlBindings);

			this.WhenAnyObservable(x => x.ViewModel.ViewInvoiceCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(invoiceId =>
				{
				    // Invoices open the details screen and Quotes open the editor, each with a
				    // different flag. Any other list type does nothing.
				    if (ViewModel.ListType == InvoiceListType.Invoices)
				        SwitchToFragment(new InvoiceDetails(invoiceId, false));
				    else if (ViewModel.ListType == InvoiceListType.Quotes)
				        SwitchToFragment(new EditNewInvoice(invoiceId, true));
				})
				.DisposeWith(ControlBindings);

			this.WhenAnyValue(c => c.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoading => ProgressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone)
				.DisposeWith(ControlBindings);

			// Invalidating the menu makes OnPrepareOptionsMenu run again, so the item's enabled
			// state follows the current IsOwnerOrAdmin value.
			this.WhenAnyValue(x => x.ViewModel.IsOwnerOrAdmin)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ => Activity.InvalidateOptionsMenu())
				.DisposeWith(ControlBindings);
		}
	}
}
