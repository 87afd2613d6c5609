namespace ValroNix.Droid.Fragments.Accounting
{
    using System;
    using System.Reactive.Linq;
    using Android.Content;
    using Android.Support.V4.App;
    using Android.Widget;
    using EightBot.BigBang.Droid.Adapters;
    using EightBot.BigBang.Droid.Extensions;
    using EightBot.BigBang.ViewModel;
    using ValroNix.Droid.AdapterViews;
    using ValroNix.Droid.Fragments.Invoicing;
    using ValroNix.MobileCore.ViewModels.Accounting;
    using ReactiveUI;
    using Android.Views;
    using EightBot.BigBang.Extensions;

    public class PayableList : EightBot.BigBang.Droid.Fragments.SupportFragmentBase<MobileCore.ViewModels.Accounting.PayableList>
    {
        /// <summary>
        /// The progress bar.
        /// </summary>
        private ProgressBar ProgressBar;

        /// <summary>
        /// The list.
        /// </summary>
        private ListView List;

        /// <summary>
        /// The Show All button.
        /// </summary>
        private ToggleButton ShowAllPayables;

        /// <summary>
        /// The Show Open button.
        /// </summary>
        private ToggleButton ShowOpenPayables;

        /// <summary>
        /// The open payables total.
        /// </summary>
        private TextView OpenPayablesAmount;

        /// <summary>
        /// The late payables total.
        /// </summary>
        private TextView LatePayablesAmount;

        private FrameLayout SearchBoxFrame;
        private EditText SearchBox;
        private ImageView SearchClear;

        /// <summary>
        /// The adapter.
        /// </summary>
        private GroupedReactiveListAdapter<GroupedViewModelBase<Payable>, GroupedViewModelBase<Payable>, Payable> ListAdapter;

        /// <summary>
        /// Initializes a new instance of the <see cref="PayableList"/> class.
        /// </summary>
        public PayableList()
        {
            // The view model is created in the constructor, so each new fragment instance starts
            // with its own empty state until InitializeCommand runs.
            ViewModel = new MobileCore.ViewModels.Accounting.PayableList();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // The layout is inflated with no parent, so the root view gets no layout params from
            // the container. The base call comes after inflation, but the view that is returned is
            // the one inflated here.
            var view = inflater.Inflate(Resource.Layout.PayableList, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // The options menu is requested here rather than at creation, so the search menu item
            // appears only once the fragment has resumed.
            HasOptionsMenu = true;
            // Initialization runs on every resume, not just once, so returning from the payable
            // details screen reloads the data.
            ViewModel.InitializeCommand.Execute(null);
        }

        /// <summary>
        /// Populates the option menu.
        /// </summary>
        /// <param name="menu">The menu.</param>
        /// <param name="inflater">The inflater.</param>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The menu is inflated with the Activity's MenuInflater rather than the inflater
            // parameter. It adds the item that toggles the search box.
            Activity.MenuInflater.Inflate(Resource.Menu.OpenSearchBox, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Sets the behavior of each menu option.
        /// </summary>
        /// <param name="item">The menu item selected.</param>
        /// <returns>True if we handle the option, false if something else needs to handle it.</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.openSearchBox:
                    // This only toggles the view model's filter state. Showing or hiding the
                    // search frame is handled by the DisplaySearchBar subscription in
                    // BindControls.
                    ViewModel.ToggleFilterCommand.Execute(null);
                    return true;
            }

            // Other items, such as the home/up button enabled in OnResume, are passed on to the
            // base class.
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Sets up the user interface.
        /// </summary>
        /// <param name="view">The view.</param>
        protected override void SetupUserInterface(View view)
        {
            // This runs before BindControls, because every binding there uses these fields. If an
            // id is missing from the layout, the field stays null and the later binding fails.
            ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.payableProgressBar);
            SearchBoxFrame = view.FindViewById<FrameLayout>(Resource.Id.payableSearchFrame);
            SearchBox = view.FindViewById<EditText>(Resource.Id.payableSearchBox);
            ShowAllPayables = view.FindViewById<ToggleButton>(Resource.Id.payableShowAll);
            ShowOpenPayables = view.FindViewById<ToggleButton>(Resource.Id.payableShowOpen);
            OpenPayablesAmount = view.FindViewById<TextView>(Resource.Id.totalOpenPayablesAmount);
            LatePayablesAmount = view.FindViewById<TextView>(Resource.Id.totalLatePayablesAmount);
            SearchClear = view.FindViewById<ImageView>(Resource.Id.payableSearchClear);
            List = view.FindViewById<ListView>(Resource.Id.payableList);
        }

        /// <summary>
        /// Binds the controls.
        /// </summary>
        protected override void BindControls()
        {
            // The view model's title is pushed onto the Activity's action bar, so this fragment
            // replaces whatever title was shown before.
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.OpenPayablesTotal, vc => vc.OpenPayablesAmount.Text)
                .DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.LatePayablesTotal, vc => vc.LatePayablesAmount.Text)
                .DisposeWith(ControlBindings.Value);

            // This is a two-way binding: typing updates SearchBarFilter, and clearing the search
            // in the view model empties the box.
            this.Bind(ViewModel, vm => vm.SearchBarFilter, c => c.SearchBox.Text)
                .DisposeWith(ControlBindings.Value);

            // Binds the list to the viewmodel.
            List.Bind(ListAdapter = (GroupedReactiveListAdapter<GroupedViewModelBase<Payable>, GroupedViewModelBase<Payable>, Payable>)new GroupedReactiveListAdapter<GroupedViewModelBase<Payable>, GroupedViewModelBase<Payable>, Payable>
            (
                ViewModel.GroupedPayables,
                x => x,
                x => x.Items,
                (viewModel, parent) => new SectionHeaderView<Payable>(viewModel, this.Activity, parent),
                (viewModel, parent) => new AdapterViews.Accounting.PayableView(viewModel, this.Activity, parent),
                getGroupTitle: x => x.GroupTitle
            ).DisposeWith(ControlBindings)).DisposeWith(ControlBindings);

            // The clicked position is looked up in the grouped adapter, so a section header row
            // may not map to a payable. The null-conditional means a click on such a row does
            // nothing.
            List.Events().ItemClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args => ListAdapter[args.Position]?.ViewPayableCommand.Execute(null))
                .DisposeWith(ControlBindings.Value);

            // Toggle the Payables Display State.
            ShowAllPayables.Events().CheckedChange
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    // The guard ignores the uncheck event. That event fires when the other toggle
                    // becomes checked, and acting on it would write a second, conflicting status.
                    if (args.IsChecked)
                    {
                        ViewModel.PayableDisplayStatus = MobileCore.Enums.PayableDisplayStatus.All;
                    }
                }).DisposeWith(ControlBindings.Value);

            ShowOpenPayables.Events().CheckedChange
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    if (args.IsChecked)
                    {
                        ViewModel.PayableDisplayStatus = MobileCore.Enums.PayableDisplayStatus.Open;
                    }
                }).DisposeWith(ControlBindings.Value);

            // Update the Show Open / Show All Payable buttons when the device is rotated.
            // This preserves the buttons show/hide state when the device is rotated.
            this.WhenAnyValue(x => x.ViewModel.PayableDisplayStatus)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(payableDisplayStatus => 
                {
                    ShowOpenPayables.Checked = payableDisplayStatus == MobileCore.Enums.PayableDisplayStatus.Open;
                    // Sets the other toggle to the opposite state, so exactly one button is
                    // checked. Each toggle's CheckedChange handler acts only when IsChecked is
                    // true, so the unchecking here never writes a status back to the view model.
                    ShowAllPayables.Checked = !ShowOpenPayables.Checked;
                }).DisposeWith(ControlBindings.Value);

            // Whenever the search bars visibility is changed, update the UI with the new visibility state.
            this.WhenAnyValue(x => x.ViewModel.DisplaySearchBar)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(displaySearchBar => SearchBoxFrame.Visibility = displaySearchBar ? ViewStates.Visible : ViewStates.Gone)
                .DisposeWith(ControlBindings.Value);

            // Whenever the view payables command is called, activate the view payables fragment.
            this.WhenAnyObservable(x => x.ViewModel.ViewPayableCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(payable => SwitchToFragment(new ViewPayable(payable)))
                .DisposeWith(ControlBindings.Value);

            // Whenever the loading property is changed, adjust the UI to reflect the new state.
            this.WhenAnyValue(vc => vc.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => ProgressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone)
                .DisposeWith(ControlBindings.Value);

            // Clear the search.
            var clearObservable = Observable.FromEventPattern<View.TouchEventArgs>(
                x => SearchClear.Touch += x,
                x => SearchClear.Touch -= x);

            // This subscription and the adapter are disposed through ControlBindings itself, while
            // the others use ControlBindings.Value. Both routes tie the subscription's lifetime to
            // the control bindings.
            clearObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => ViewModel.ClearSearchCommand.ExecuteIfCan())
                .DisposeWith(ControlBindings);

            // Handles the search button click.
            Observable.FromEventPattern<TextView.EditorActionEventArgs>(
                                    x => SearchBox.EditorAction += x,
                                    x => SearchBox.EditorAction -= x)
                             .ObserveOn(RxApp.MainThreadScheduler)
                             .Where(a => a.EventArgs.ActionId == Android.Views.InputMethods.ImeAction.Search)
                             .Subscribe(_ => Utilities.DismissKeyboard(this.Activity))
                             .DisposeWith(ControlBindings.Value);
        }
    }
}
