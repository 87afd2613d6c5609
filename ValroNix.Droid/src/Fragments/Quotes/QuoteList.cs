/*
 * Shows the quote list screen: a grouped list of quote summaries with a search box, an all/open
 * filter pair and a progress bar, all driven by a quote list view model. The fragment creates its
 * view model, finds its widgets in SetupUserInterface, then BindControls wires widget state and
 * view model properties together through reactive subscriptions. Menu items and list clicks run
 * view model commands, and the AddQuoteCommand and ViewQuoteCommand subscriptions switch to an
 * AddEditQuote fragment. Every subscription is added to ControlBindings.Value so the bindings are
 * disposed together.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.AdapterViews;
using ValroNix.Droid.AdapterViews.Quotes;
using ValroNix.MobileCore.ViewModels.Quotes;
using ReactiveUI;

namespace ValroNix.Droid.Fragments.Quotes {
  public class QuoteList : EightBot.BigBang.Droid.Fragments.SupportFragmentBase<MobileCore.ViewModels.Quotes.QuoteList> {
    ProgressBar ProgressBar;
    FrameLayout SearchGroup;
    ImageView SearchClear;
    EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText SearchBox;
    ToggleButton AllQuotesButton;
    ToggleButton OpenQuotesButton;
    ListView List;
    /// <summary>
    /// Kept as a field so the list item click handler can map a clicked position back to its view
    /// model.
    /// </summary>
    EightBot.BigBang.Droid.Adapters.GroupedReactiveListAdapter<EightBot.BigBang.ViewModel.GroupedViewModelBase<QuoteSummary>, EightBot.BigBang.ViewModel.GroupedViewModelBase<QuoteSummary>, QuoteSummary> ListAdapter;

    /// <summary>
    /// The view model exists from construction, so view model references in the lifecycle methods
    /// and bindings find an instance.
    /// </summary>
    public QuoteList() {
      this.ViewModel = new MobileCore.ViewModels.Quotes.QuoteList();
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
      var view = inflater.Inflate(Resource.Layout.quote_list, null);
      base.OnCreateView(inflater, container, savedInstanceState);
      return view;
    }

    public override void OnResume() {
      base.OnResume();
      Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
      // Setting this makes the fragment take part in the options menu, so OnCreateOptionsMenu adds
      // the add_quote items.
      HasOptionsMenu = true;

      // Runs on every resume, not only the first, so the list reloads each time the fragment
      // returns to the foreground.
      this.ViewModel.LoadQuotesCommand.Execute(null); // Load the quotes again
    }

    public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) {
      this.Activity.MenuInflater.Inflate(Resource.Menu.add_quote, menu);
      base.OnCreateOptionsMenu(menu, inflater);
    }

    /// <summary>
    /// Only the filter and add items are handled here; each returns true to mark the event
    /// consumed, and any other id falls through to the base class.
    /// </summary>
    public override bool OnOptionsItemSelected(IMenuItem item) {
      switch(item.ItemId) {
      case Resource.Id.FilterMenu:
        this.ViewModel.ToggleFilterDisplayCommand.Execute(null);
        return true;
      case Resource.Id.AddQuoteMenu:
        this.ViewModel.AddQuoteCommand.Execute(null);
        return true;
      default:
        return base.OnOptionsItemSelected(item);
      }
    }

    /// <summary>
    /// BindControls dereferences these fields without null checks, so they must be assigned before
    /// it runs.
    /// </summary>
    protected override void SetupUserInterface(View view) {
      this.ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.ProgressBar);
      this.SearchGroup = view.FindViewById<FrameLayout>(Resource.Id.SearchGroup);
      this.SearchClear = view.FindViewById<ImageView>(Resource.Id.SearchClear);
      this.SearchBox = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SearchBox);
      this.AllQuotesButton = view.FindViewById<ToggleButton>(Resource.Id.AllQuotesButton);
      this.OpenQuotesButton = view.FindViewById<ToggleButton>(Resource.Id.OpenQuotesButton);
      this.List = view.FindViewById<ListView>(Resource.Id.List);
    }

    /// <summary>
    /// Subscriptions that touch widgets observe on the main thread scheduler, because Android views
    /// may only be changed on the UI thread.
    /// </summary>
    protected override void BindControls() {
      // Each group serves as its own header (x => x), its Items become the rows, and its
      // GroupTitle supplies the section label.
      this.List.Bind(this.ListAdapter = new EightBot.BigBang.Droid.Adapters.GroupedReactiveListAdapter<EightBot.BigBang.ViewModel.GroupedViewModelBase<QuoteSummary>, EightBot.BigBang.ViewModel.GroupedViewModelBase<QuoteSummary>, QuoteSummary>(
        this.ViewModel.GroupedQuotes,
        x => x,
        x => x.Items,
        (viewModel, parent) => new SectionHeaderView<QuoteSummary>(viewModel, Activity, parent),
        (viewModel, parent) => new QuoteSummaryView(viewModel, Activity, parent),
        null,
        null,
        (viewModel) => viewModel.GroupTitle));

      // Bind Toolbar title
      this.OneWayBind(this.ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title)
          .DisposeWith(this.ControlBindings.Value);

      // Bind search bar
      this.Bind(this.ViewModel, vm => vm.SearchBarFilter, vc => vc.SearchBox.Text)
          .DisposeWith(this.ControlBindings.Value);

      // Navigate to AddEditQuote
      this.WhenAnyObservable(vc => vc.ViewModel.AddQuoteCommand)
          .ObserveOn(RxApp.MainThreadScheduler)
          .Subscribe(_ => SwitchToFragment(new AddEditQuote()))
          .DisposeWith(this.ControlBindings.Value);

      // View a quote
      this.WhenAnyObservable(vc => vc.ViewModel.ViewQuoteCommand)
          .ObserveOn(RxApp.MainThreadScheduler)
          .Subscribe(quoteId => SwitchToFragment(new AddEditQuote(quoteId)))
          .DisposeWith(this.ControlBindings.Value);

      // Show/hide loading indicator
      this.WhenAnyValue(vc => vc.ViewModel.IsLoading)
          .ObserveOn(RxApp.MainThreadScheduler)
          .Subscribe(isLoading => ProgressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone)
          .DisposeWith(this.ControlBindings.Value);

      // Toggle Filter Box
      this.WhenAnyValue(vc => vc.ViewModel.DisplaySearchBar)
          .ObserveOn(RxApp.MainThreadScheduler)
          .Subscribe(isShowing => {
            SearchGroup.Visibility = isShowing ? ViewStates.Visible : ViewStates.Gone;
            // Showing the search group also raises the keyboard on the search box; hiding it
            // dismisses the keyboard.
            if(isShowing)
              Utilities.ShowKeyboard(this, this.SearchBox);
            else
              Utilities.DismissKeyboard(this);
          })
          .DisposeWith(this.ControlBindings.Value);

      // Configure toggle buttons
      this.WhenAnyValue(vc => vc.ViewModel.ShowOpenQuotesOnly)
          .ObserveOn(RxApp.MainThreadScheduler)
          .Subscribe(openOnly => {
            // Both buttons mirror one flag, so exactly one is checked: true checks Open and
            // unchecks All, false does the reverse.
            this.AllQuotesButton.Checked = !openOnly;
            this.OpenQuotesButton.Checked = openOnly;
          })
          .DisposeWith(this.ControlBindings.Value);

      // All Quotes Button Click
      this.AllQuotesButton.Events()
          .Click
          .ObserveOn(RxApp.MainThreadScheduler)
          .Subscribe(_ => {
            // A ToggleButton flips its own state on click, so tapping the already-checked button
            // would uncheck it; forcing Checked back to true keeps one option lit.
            this.ViewModel.ShowOpenQuotesOnly = false;
            this.AllQuotesButton.Checked = true;
          })
          .DisposeWith(this.ControlBindings.Value);

      // Open Quotes Button Click
      this.OpenQuotesButton.Events()
          .Click
          .ObserveOn(RxApp.MainThreadScheduler)
          .Subscribe(_ => {
            this.ViewModel.ShowOpenQuotesOnly = true;
            this.OpenQuotesButton.Checked = true;
          })
          .DisposeWith(this.ControlBindings.Value);

      // Clear out search box
      this.SearchClear.Events()
          .Click
          .ObserveOn(RxApp.MainThreadScheduler)
          .Subscribe(args => {
            // Clearing Text also pushes an empty SearchBarFilter to the view model through the
            // two-way binding above.
            if(this.SearchBox != null)
              this.SearchBox.Text = string.Empty;
          })
          .DisposeWith(this.ControlBindings.Value);

      // List was clicked, launch view
      this.List.Events().ItemClick
          .ObserveOn(RxApp.MainThreadScheduler)
          .Subscribe(args => {
            // A position for which the adapter yields null is ignored; otherwise the item's own
            // ViewQuoteCommand runs.
            var vm = this.ListAdapter[args.Position];

            if(vm == null)
              return;
            // Launch a fragment with this detail
            vm.ViewQuoteCommand.Execute(null);
          })
          .DisposeWith(this.ControlBindings.Value);
    }
  }
}
