/*
 * Wires the repair-operation estimate screen to its view model. Text fields and the blend switch
 * are bound both ways, and buttons either run view-model commands or write values straight into
 * the view model: damage type, oversize, labor hours and discount type. View-model changes flow
 * back into visibility, highlighting, list contents and button text. Command results drive
 * navigation to the notes, photo, REPL, RI and SUBL screens, and a true save result pops the back
 * stack. A change of view-model instance runs InitializeCommand, whose results feed the REPL and
 * RI list binders. Each subscription goes to DisposeWith, with either ControlBindings or its
 * Value.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using Splat;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Interfaces;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using ValroNix.Droid.Themes;
using ValroNix.MobileCore.Values;
using ValroNix.Models;
using ValroNix.Models.Enums;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.ViewModels.RateMatrix;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.Droid.AdapterViews.Estimates;
using ValroNix.Droid.AdapterViews.RepairOperations;
using ValroNix.Droid.Fragments.Photos;
using ValroNix.Droid.Fragments.RepairOperation;

namespace ValroNix.Droid.Fragments.Estimate
{
	public partial class RepairOperation : SupportFragmentBase<MobileCore.ViewModels.Estimates.RepairOperation>, IFragmentNavigatingBack
	{
		#region Binding
		/// <summary>
		/// Builds every binding in one pass. The view fields must already be assigned when it runs,
		/// because many chains read them at once, such as Events() on the buttons and Bind on the
		/// list views.
		/// </summary>
		protected override void BindControls()
		{
            MaintainBindings = true;

		    // On each Activated emission the action bar title is set again to the panel's short
		    // name.
		    this.WhenAnyObservable(x => x.Activated)
                .Select(_ => ViewModel.PanelShortName)
		        .ObserveOn(RxApp.MainThreadScheduler)
		        .BindTo(this, c => c.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings);
            
            // One-way currency text for the item total, using the "C" format of the current
            // culture. A null total gives null text rather than a zero amount.
            this.OneWayBind(ViewModel, vm => vm.EstimateItem.TotalPrice, 
                c => c._price.Text, x => x.HasValue ? x.Value.ToString("C") : null)
                .DisposeWith(ControlBindings.Value);
            
		    // The badge field is checked for null on every emission, so a count that arrives while
		    // the badge is absent is skipped rather than stored.
		    this.WhenAnyValue(view => view.ViewModel.PhotoCount)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(c => 
                {
                    if (_photoCountBadge != null)
                        _photoCountBadge.Text = c.ToString();
                })
                .Subscribe()
		        .DisposeWith(ControlBindings);
            
            // Two-way text bindings: edits in these fields write into the view model's string
            // fields, and view-model changes, including the plus and minus buttons below, show up
            // in the fields.
            this.Bind(ViewModel, vm => vm.RENTARELItem.Oversize, c => c._oversize.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.RENTARELItem.PriceOverrideField, c => c._rentarelPriceOverride.Text)
                .DisposeWith(ControlBindings.Value);
            
            this.Bind(ViewModel, vm => vm.EstimateItem.RepairBodyLaborHoursField, c => c._bodyLabor.Text)
                .DisposeWith(ControlBindings.Value);
            
            this.Bind(ViewModel, vm => vm.EstimateItem.RepairPaintLaborHoursField, c => c._paintLabor.Text)
                .DisposeWith(ControlBindings.Value);
            
            // Two-way binding between the blend switch and the item's Blend flag.
            this.Bind(ViewModel, vm => vm.EstimateItem.Blend, c => c._blendSwitch.Checked)
                .DisposeWith(ControlBindings.Value);
            
            // Each of the four size buttons runs its own size-selection command. The orange
            // highlight is set separately, by the size subscription further down.
            this.BindCommand(ViewModel, vm => vm.SizeDimeSelectedCommand, c => c._sizeDimeButton)
                .DisposeWith(ControlBindings.Value);

		    this.BindCommand(ViewModel, vm => vm.SizeNklSelectedCommand, c => c._sizeNklButton)
		        .DisposeWith(ControlBindings.Value);

		    this.BindCommand(ViewModel, vm => vm.SizeQtrSelectedCommand, c => c._sizeQtrButton)
		        .DisposeWith(ControlBindings.Value);

		    this.BindCommand(ViewModel, vm => vm.SizeHalfSelectedCommand, c => c._sizeHalfButton)
		        .DisposeWith(ControlBindings.Value);

            // These buttons only run the add commands. The navigation to the create screens is
            // handled by the command subscriptions further down.
            this.BindCommand(ViewModel, vm => vm.AddRIItemCommand, c => c._addCustomRIOperationButton)
                .DisposeWith(ControlBindings.Value);

            this.BindCommand(ViewModel, vm => vm.AddREPLItemCommand, c => c._addCustomREPLOperationButton)
                .DisposeWith(ControlBindings.Value);

            // The REPL button runs NavigateToReplPartsCommand, whose VIN result is handled by the
            // subscription further down.
            this.BindCommand(ViewModel, vm => vm.NavigateToReplPartsCommand, c => c._replButton)
                .DisposeWith(ControlBindings.Value);
            
            this.BindCommand(ViewModel, vm => vm.NavigateToSUBLCommand, c => c._sublButton)
                .DisposeWith(ControlBindings.Value);
            
            // SaveCommand's bool result is watched below to pop the back stack.
            this.BindCommand(ViewModel, vm => vm.SaveCommand, c => c._done)
                .DisposeWith(ControlBindings.Value);

            // The clear button asks for confirmation first, instead of running ClearDataCommand
            // straight away.
            Observable
                .FromEventPattern(
                        x => _clearDataButton.Click += x,
                        x => _clearDataButton.Click -= x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ => 
                {
                    var result =
                        await ModalAlertDialog.ShowModalAlertViewAsync(
                            Context,
                            "Reset Panel",
                            "All of your entries on this panel will be lost. Are you sure?",
                            "Cancel", "Clear All Panel Data");

                    // Only a Primary result clears the panel. Any other result leaves the entries
                    // untouched.
                    if (result == SelectedModalAlertViewButton.Primary)
                    {
                        // While ClearDataCommand runs, its IsExecuting feeds the loading flag
                        // below, so the panel sections hide until it finishes.
                        ViewModel.ClearDataCommand.ExecuteIfCan();
                    }
                })
                .DisposeWith(ControlBindings.Value);

		    // The not-in-matrix warning shows only for RENTAREL or Combination damage. StartWith(false)
		    // lets CombineLatest emit from the first damage-type value, before
		    // SizeSeverityNotInMatrix has produced one, so the banner starts hidden.
		    this.WhenAnyValue(x => x.ViewModel.EstimateItem.TypeOfDamage)
                .CombineLatest(
                    this
                            .WhenAnyValue(a => a.ViewModel.SizeSeverityNotInMatrix)
                            .StartWith(false),
                    (tod, notInMatrix) => (tod == DamageType.RENTAREL || tod == DamageType.Combination) & notInMatrix)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(showBanner =>
                {
                    _warningBanner.Visibility = showBanner ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);

		    // Each NavigateToNotesCommand result opens the note list for this estimate item,
		    // scoped with NoteType.EstimateItem.
		    this.WhenAnyObservable(x => x.ViewModel.NavigateToNotesCommand)
		        .ObserveOn(RxApp.MainThreadScheduler)
		        .Subscribe(_ =>
		        {
		            this.SwitchToFragment(
		                new EstimateNoteList(ViewModel.EstimateId, NoteType.EstimateItem, ViewModel.EstimateItem.Id, false));
		        })
		        .DisposeWith(ControlBindings.Value);

            // The photo list is opened for the vehicle panel, with PhotoType.RepairOperation and
            // the view model's title.
            this.WhenAnyObservable(x => x.ViewModel.NavigateToPhotoCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    this.SwitchToFragment(
                        new PhotoList(ViewModel.EstimateId, PhotoType.RepairOperation, ViewModel.VehiclePanelId,
                            ViewModel.Title));
                })
                .DisposeWith(ControlBindings.Value);

		    // The four damage-type buttons set TypeOfDamage directly. The TypeOfDamage watchers
		    // below then update the radio selection, the warning banner and the visible sections.
		    _noDamageTypeButton.Events()
		        .Click
		        .ObserveOn(RxApp.MainThreadScheduler)
		        .Subscribe(_ =>
		        {
		            ViewModel.EstimateItem.TypeOfDamage = DamageType.None;
		        })
		        .DisposeWith(ControlBindings.Value);

		    _rentarelTypeButton.Events()
		        .Click
		        .ObserveOn(RxApp.MainThreadScheduler)
		        .Subscribe(_ =>
		        {
		            ViewModel.EstimateItem.TypeOfDamage = DamageType.RENTAREL;
		        })
		        .DisposeWith(ControlBindings.Value);

		    _comboTypeButton.Events()
		        .Click
		        .ObserveOn(RxApp.MainThreadScheduler)
		        .Subscribe(_ =>
		        {
		            ViewModel.EstimateItem.TypeOfDamage = DamageType.Combination;
		        })
		        .DisposeWith(ControlBindings.Value);

		    _conventionalTypeButton.Events()
		        .Click
		        .ObserveOn(RxApp.MainThreadScheduler)
		        .Subscribe(_ =>
		        {
		            ViewModel.EstimateItem.TypeOfDamage = DamageType.Conventional;
		        })
		        .DisposeWith(ControlBindings.Value);

		    // SUBL button text comes from two sources merged together. On each activation it is
		    // recomputed with CalculateSublPrice, and after that it follows SublItem.TotalPrice
		    // changes. A value is shown as currency, for example 125.5 becomes "$125.50" under
		    // en-US. A null gives null from the ternary, and the ?? then turns it into the plain
		    // label "SUBL".
		    this.WhenAnyObservable(x => x.Activated)
                .Select(_ => (double?)ViewModel.CalculateSublPrice(ViewModel.SublItem)) 
                .Merge(this.WhenAnyValue(x => x.ViewModel.SublItem.TotalPrice))
		        .ObserveOn(RxApp.MainThreadScheduler)
                .Select(x => (x.HasValue ? x.Value.ToString("C") : null) ?? "SUBL") 
                .BindTo(_sublButton, button => button.Text)
                .DisposeWith(ControlBindings);

            // Oversize
		    _oversizePlusButton.Events()
		        .Click
		        .Select(_ => ViewModel.RENTARELItem.Oversize + 1)
                .BindTo(ViewModel, vm => vm.RENTARELItem.Oversize)
                .DisposeWith(ControlBindings);

		    // Minus clicks are ignored once Oversize is 0, so it never goes negative. The plus
		    // button above has no upper limit in this code.
		    _oversizeMinusButton.Events()
		        .Click
                .Where(_ => ViewModel.RENTARELItem.Oversize > 0)
		        .Select(_ => ViewModel.RENTARELItem.Oversize - 1)
		        .BindTo(ViewModel, vm => vm.RENTARELItem.Oversize)
                .DisposeWith(ControlBindings);

            // Body Labor hours
            _bodyLaborPlusButton.Events()
                .Click
                .Select(_ => (Math.Round((ViewModel.EstimateItem.RepairBodyLaborHours ?? 0) + .1, 2).ToString()))
                .ObserveOn(RxApp.MainThreadScheduler)
                .BindTo(ViewModel, vm => vm.EstimateItem.RepairBodyLaborHoursField)
                .DisposeWith(ControlBindings.Value);

            // Body labor steps down by 0.1 only while the hours are above zero, and never below
            // zero. The result is rounded to two places to avoid floating-point drift. For example,
            // 0.3 - 0.1 gives 0.2 rather than 0.19999999999999998.
            _bodyLaborMinusButton.Events()
                .Click
                .Where(_ => ViewModel.EstimateItem.RepairBodyLaborHours.GetValueOrDefault(0) > 0)
                .Select(_ => (Math.Max(0, Math.Round((ViewModel.EstimateItem.RepairBodyLaborHours.GetValueOrDefault(0)) - .1, 2)).ToString()))
                .ObserveOn(RxApp.MainThreadScheduler)
                .BindTo(ViewModel, vm => vm.EstimateItem.RepairBodyLaborHoursField)
                .DisposeWith(ControlBindings.Value);

            // Paint Labor hours
            _paintLaborPlusButton.Events()
                .Click
                .Select(_ => (Math.Round((ViewModel.EstimateItem.RepairPaintLaborHours ?? 0) + .1, 2).ToString()))
                .ObserveOn(RxApp.MainThreadScheduler)
                .BindTo(ViewModel, vm => vm.EstimateItem.RepairPaintLaborHoursField)
                .DisposeWith(ControlBindings.Value);

            // The same rule applies to paint labor. From 0.05 one click gives 0, not -0.05.
            _paintLaborMinusButton.Events()
                .Click
                .Where(_ => ViewModel.EstimateItem.RepairPaintLaborHours.GetValueOrDefault(0) > 0)
                .Select(_ => (Math.Max(0, Math.Round((ViewModel.EstimateItem.RepairPaintLaborHours.GetValueOrDefault(0)) - .1, 2)).ToString()))
                .ObserveOn(RxApp.MainThreadScheduler)
                .BindTo(ViewModel, vm => vm.EstimateItem.RepairPaintLaborHoursField)
                .DisposeWith(ControlBindings.Value);

            // Each discount button's highlighted state mirrors DiscountType. Dollars and
            // Percentage light only their own button, so at most one is highlighted.
            this.WhenAnyValue(x => x.ViewModel.DiscountType)
                .Select(x => x == RentarelDiscountType.Dollars)
                .ObserveOn(RxApp.MainThreadScheduler)
		        .BindTo(this, c => c._rentarelDollars.HighlightedState)
                .DisposeWith(ControlBindings);

            this.WhenAnyValue(x => x.ViewModel.DiscountType)
                .Select(x => x == RentarelDiscountType.Percentage)
                .ObserveOn(RxApp.MainThreadScheduler)
                .BindTo(this, c => c._rentarelPercentage.HighlightedState)
                .DisposeWith(ControlBindings);

		    // Clicks write DiscountType, and the value then flows back through the two bindings
		    // above to move the highlight.
		    _rentarelDollars
		        .Events()
		        .Click
                .Select(_ => RentarelDiscountType.Dollars)
                .BindTo(ViewModel, vm => vm.DiscountType)
                .DisposeWith(ControlBindings);

		    _rentarelPercentage
		        .Events()
		        .Click
                .Select(_ => RentarelDiscountType.Percentage)
                .BindTo(ViewModel, vm => vm.DiscountType)
                .DisposeWith(ControlBindings);

		    // Bind Add-Ons
            _addOnList.Bind(new ReactiveListAdapter<MobileCore.ViewModels.RateMatrix.AddOn>(
                ViewModel.AvailableAddOns,
                (viewModel, parent) => new AddOnsView(viewModel, Activity, parent)))
                .DisposeWith(ControlBindings.Value);

            // A ticked or cleared add-on is priced in or out.
            this.WhenAnyObservable(x => x.ViewModel.AvailableAddOns.ItemChanged)
                .Where(x => x.PropertyName == nameof(MobileCore.ViewModels.RateMatrix.AddOn.Selected))
                .Select(x => x.Sender)
                .InvokeCommand(ViewModel, vm => vm.AddOnSelectedCommand)
                .DisposeWith(ControlBindings.Value);

            // When the add-on count changes, SetListViewHeightBasedOnChildren is called again so
            // the list is resized to its new item count. The RI and REPL lists below follow the
            // same pattern.
            this.WhenAnyObservable(x => x.ViewModel.AvailableAddOns.CountChanged)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(count => SetListViewHeightBasedOnChildren(_addOnList))
                .DisposeWith(ControlBindings);

            // Bind RI items
            _riList.Bind(new ReactiveListAdapter<RIItem>(
                ViewModel.AvailableRiItems,
                (vm, parent) => new RiPartSelectView(vm, Activity, parent)))
                .DisposeWith(ControlBindings.Value);

            // Resizes the RI list whenever its item count changes.
            this.WhenAnyObservable(x => x.ViewModel.AvailableRiItems.CountChanged)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(count => SetListViewHeightBasedOnChildren(_riList))
                .DisposeWith(ControlBindings);

            // Bind REPL items
            _replList.Bind(new ReactiveListAdapter<REPLItem>(
                ViewModel.AvailableReplItems,
                (vm, parent) => new ReplListView(vm, Activity, parent)))
                .DisposeWith(ControlBindings.Value);

            // Resizes the REPL list whenever its item count changes.
            this.WhenAnyObservable(x => x.ViewModel.AvailableReplItems.CountChanged)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(count => SetListViewHeightBasedOnChildren(_replList))
                .DisposeWith(ControlBindings);

            // The command yields the vehicle VIN. A null or empty VIN shows an alert and stops, so
            // the REPL part picker opens only when a VIN exists.
            this.WhenAnyObservable(x => x.ViewModel.NavigateToReplPartsCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async vin =>
                {
                    if (string.IsNullOrEmpty(vin))
                    {
                        await ModalAlertDialog.ShowModalAlertViewAsync(
                            Activity,
                            "VIN Required",
                            "A VIN is required to select REPL parts. Please enter a VIN for this vehicle.",
                            "OK");

                        return;
                    }

                    // The picker receives the external REPL parts and the same AvailableReplItems
                    // collection this screen's list is bound to.
                    this.SwitchToFragment(
                        new ReplPartSelect(ViewModel.ExternalReplParts, ViewModel.AvailableReplItems));
                })
                .DisposeWith(ControlBindings.Value);

            // Edit repl item button 
            this.WhenAnyObservable(x => x.ViewModel.EditReplItemCommand)
                .IsNotNull()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(replItem =>
                {
                    // Null results are filtered out above, so the edit screen always receives an
                    // item.
                    this.SwitchToFragment(new ReplPartEdit(replItem));
                })
                .DisposeWith(ControlBindings);

            // Type of damage
            this.WhenAnyValue(x => x.ViewModel.EstimateItem.TypeOfDamage)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(typeOfDamage =>
                {
                    // This watcher keeps the radio selection in step with TypeOfDamage. The
                    // loading subscription below also calls SetTypeOfDamage each time it runs.
                    SetTypeOfDamage(typeOfDamage);
                })
                .DisposeWith(ControlBindings);
            

            // Loading is true while either InitializeCommand or ClearDataCommand is executing.
            var initialized = this.WhenAnyObservable(x => x.ViewModel.InitializeCommand.IsExecuting);
            var clearing = this.WhenAnyObservable(x => x.ViewModel.ClearDataCommand.IsExecuting);
            // CombineLatest emits only after all three sources have produced a value.
            // DistinctUntilChanged compares the anonymous objects by their members, so a repeated
            // (Loading, TypeOfDamage) pair does not rerun the layout or the scroll to the top.
            initialized
                .CombineLatest(clearing, this.WhenAnyValue(x => x.ViewModel.EstimateItem.TypeOfDamage),
                    (initIsExec, clearIsExec, tod) => new { Loading = initIsExec | clearIsExec, TypeOfDamage = tod})
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    // Set radio selection first
                    SetTypeOfDamage(args.TypeOfDamage);
                    
                    // First, show/hide entire page
                    _loading.Visibility = args.Loading ? ViewStates.Visible : ViewStates.Gone;
                    // While loading, the top group, done button and price are hidden and the
                    // spinner is shown. After loading they are shown again.
                    _topGroup.Visibility = args.Loading ? ViewStates.Gone : ViewStates.Visible;
                    _done.Visibility = args.Loading ? ViewStates.Gone : ViewStates.Visible;
                    _price.Visibility = args.Loading ? ViewStates.Gone : ViewStates.Visible;

                    // Hide everything else 
                    _noDamageMessage.Visibility = ViewStates.Gone;
                    // Every section is reset to Gone first, and the switch then turns on only the
                    // ones the damage type needs. While loading, the early return leaves them all
                    // hidden.
                    _rentarelGroup.Visibility = ViewStates.Gone;
                    _conventionalGroup.Visibility = ViewStates.Gone;
                    _replGroup.Visibility = ViewStates.Gone;
                    _sublGroup.Visibility = ViewStates.Gone;

                    // Don't bother adjusting content when page is loading first time
                    if (args.Loading)
                        return;

                    // Turn on/off views based on the type of damage
                    switch (args.TypeOfDamage)
                    {
                        // No damage: every section stays hidden and only the no-damage label is
                        // shown.
                        case DamageType.None:
                            _rentarelGroup.Visibility = ViewStates.Gone;
                            _replGroup.Visibility = ViewStates.Gone;
                            _conventionalGroup.Visibility = ViewStates.Gone;
                            _sublGroup.Visibility = ViewStates.Gone;
                            _noDamageLabel.Visibility = ViewStates.Visible;
                            break;
                        // Combination shows every section. It hides the RENTAREL price override
                        // and shows the RENTAREL discount controls instead.
                        case DamageType.Combination:
                            _rentarelGroup.Visibility = ViewStates.Visible;
                            _rentarelPriceOverrideLabel.Visibility = _rentarelPriceOverride.Visibility = ViewStates.Gone;
                            _discountRENTARELRepairsLabel.Visibility = _discountRentarelRepairsGroup.Visibility = ViewStates.Visible;
                            _replGroup.Visibility = ViewStates.Visible;
                            _conventionalGroup.Visibility = ViewStates.Visible;
                            _sublGroup.Visibility = ViewStates.Visible;
                            _noDamageLabel.Visibility = ViewStates.Gone;
                            break;
                        // Conventional shows REPL, conventional and SUBL, and hides the RENTAREL
                        // section.
                        case DamageType.Conventional:
			                _rentarelGroup.Visibility = ViewStates.Gone;
			                _replGroup.Visibility = ViewStates.Visible;
			                _conventionalGroup.Visibility = ViewStates.Visible;
			                _sublGroup.Visibility = ViewStates.Visible;
			                _noDamageLabel.Visibility = ViewStates.Gone;
			                break;
                        // Any damage type not listed above, which includes RENTAREL, gets the RENTAREL
                        // layout. In that layout the price override is shown and the RENTAREL discount
                        // controls are hidden. Combination is the reverse.
                        default:
                            _rentarelGroup.Visibility = ViewStates.Visible;
                            _discountRENTARELRepairsLabel.Visibility = _discountRentarelRepairsGroup.Visibility = ViewStates.Gone;
                            _rentarelPriceOverrideLabel.Visibility = _rentarelPriceOverride.Visibility = ViewStates.Visible;
                            _replGroup.Visibility = ViewStates.Visible;
                            _conventionalGroup.Visibility = ViewStates.Gone;
                            _sublGroup.Visibility = ViewStates.Visible;
                            _noDamageLabel.Visibility = ViewStates.Gone;
                            break;
                    }

                    // After each layout change the scroll view returns to the top.
                    _scrollView.ScrollTo(0,0);
                })
                .DisposeWith(ControlBindings);

            // Counts severity rebuilds. The closure shares this counter, and each rebuild takes
            // the next number before its await.
            var severityVersion = 0;
            // Changes inside the Severities collection are mapped to the current collection and
            // merged with replacements of the whole collection. Either kind rebuilds the rows.
            this.WhenAnyObservable(x => x.ViewModel.Severities.Changed)
                .Select(_ => this != null ? ViewModel?.Severities : null)
                .IsNotNull()
                .Merge(this.WhenAnyValue(x => x.ViewModel.Severities))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async severities =>
                {
                    // The version is captured before the await and compared with the counter
                    // afterwards.
                    var version = ++severityVersion;
                    // The previous rows' subscriptions are cleared before their views are removed.
                    _severityDisposables?.Clear();

		            _severityLayout.RemoveAllViews();
                    
                    // A null or empty collection leaves the severity layout empty.
                    if (severities?.Any() != true)
                        return;


                    // The grouping runs on the thread pool and splits the list into rows of three
                    // by index divided by 3. For example, seven severities give rows of 3, 3 and
                    // 1.
                    var groups = await Task.Run(() =>
                        severities
                            .Select((x, i) => new {Index = i, Value = x})
                            .GroupBy(x => x.Index/3)
                            .Select(x => x.Select(v => v.Value).ToList())
                            .ToList());

                    // A newer severities change has started its own rebuild, so this one stops.
                    if (version != severityVersion)
                        return;

                    foreach (var severityRow in groups)
                    {
                        // Each row is inflated without a parent and then added to the severity
                        // layout.
                        var grouping = _inflater.Inflate(Resource.Layout.RepairOperation_Row_Severity, null);

		                _severityLayout.AddView(grouping);

		                var button1 = grouping.FindViewById<StateButton>(Resource.Id.button1);
		                var button2 = grouping.FindViewById<StateButton>(Resource.Id.button2);
		                var button3 = grouping.FindViewById<StateButton>(Resource.Id.button3);

                        // All three buttons in a row share one highlighted style and one normal
                        // style.
                        button1.StylizeButtonHighlighted =
                            button2.StylizeButtonHighlighted =
                                button3.StylizeButtonHighlighted =
                                ValroNix.Droid.Themes.ButtonThemes.StylizeButtonOrangeFillBlackText;

                        button1.StylizeButtonNormal = button2.StylizeButtonNormal =
                            button3.StylizeButtonNormal = ValroNix.Droid.Themes.ButtonThemes.StylizeButtonWhiteFillNoBorderBlackText;

                        // Slots past the end of a short row are passed as null. For example, the
                        // last row of seven gets its one severity and two nulls.
                        BindSeverityRow(button1, button2, button3,
                            severityRow.Count > 0 ? severityRow[0] : null,
                            severityRow.Count > 1 ? severityRow[1] : null,
                            severityRow.Count > 2 ? severityRow[2] : null);
                    }

                })
                .DisposeWith(ControlBindings);

            // Size - the selected size id and each of the four sizes are watched directly
            // so the highlighted button follows every change.
		    this.WhenAnyValue(x => x.ViewModel.RENTARELItem.RateMatrixSizeId)
		        .CombineLatest(
		            this.WhenAnyValue(x => x.ViewModel.DimeSize),
		            this.WhenAnyValue(x => x.ViewModel.NklSize),
		            this.WhenAnyValue(x => x.ViewModel.QtrSize),
		            this.WhenAnyValue(x => x.ViewModel.HalfSize),
		            (id, d, n, q, h) => new {SizeId = id, Dime = d, Nkl = n, Qtr = q, Half = h})
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    // All four buttons are reset to white before the matching one is set to
                    // orange. If no size id matches, all four stay white. If ids repeat, the first
                    // match in Dime, Nkl, Qtr, Half order wins.
                    _sizeDimeButton.SetBackgroundColor(Colors.White.ToNative());
                    _sizeNklButton.SetBackgroundColor(Colors.White.ToNative());
                    _sizeQtrButton.SetBackgroundColor(Colors.White.ToNative());
                    _sizeHalfButton.SetBackgroundColor(Colors.White.ToNative());

                    if (args.SizeId == args.Dime.Id)
                    {
                        _sizeDimeButton.SetBackgroundColor(Colors.Orange.ToNative());
                    }
                    else if (args.SizeId == args.Nkl.Id)
                    {
                        _sizeNklButton.SetBackgroundColor(Colors.Orange.ToNative());
                    }
                    else if (args.SizeId == args.Qtr.Id)
                    {
                        _sizeQtrButton.SetBackgroundColor(Colors.Orange.ToNative());
                    }
                    else if (args.SizeId == args.Half.Id)
                    {
                        _sizeHalfButton.SetBackgroundColor(Colors.Orange.ToNative());
                    }
                })
                .DisposeWith(ControlBindings);

            // After AddRIItemCommand runs, CanExecute is checked again before the RI create screen
            // opens. It receives the estimate, the item id, the RI operation id, the panel's RI
            // parts and the shared AvailableRiItems collection.
            this.WhenAnyObservable(x => x.ViewModel.AddRIItemCommand)
                .Where(x => ViewModel.AddRIItemCommand.CanExecute(null))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    SwitchToFragment(new RiPartCreate(ViewModel.Estimate, ViewModel.EstimateItem.Id, ViewModel.EstimateItem.RepairOperationRIId.Value,
                    ViewModel.PanelRiParts, ViewModel.AvailableRiItems));
                })
                .DisposeWith(ControlBindings.Value);

            // Same pattern for REPL: the create screen opens only if the command can still
            // execute, and it receives the shared AvailableReplItems.
            this.WhenAnyObservable(x => x.ViewModel.AddREPLItemCommand)
                .Where(x => ViewModel.AddREPLItemCommand.CanExecute(null))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    SwitchToFragment(new ReplPartCreate(ViewModel.Estimate, ViewModel.EstimateItem.Id, ViewModel.EstimateItem.RepairOperationREPLId.Value, ViewModel.PanelReplParts, ViewModel.AvailableReplItems));
                })
            .DisposeWith(ControlBindings.Value);

            // The command's result is not used. The SUBL screen is built from the view model's
            // estimate, item, panel, SUBL id and SublItem.
            this.WhenAnyObservable(x => x.ViewModel.NavigateToSUBLCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(estimateItem =>
                {
                    SwitchToFragment(
                        new RepairOperationSUBL(
                            ViewModel.EstimateId,
                            ViewModel.EstimateItem.Id,
                            ViewModel.VehiclePanelId,
                            ViewModel.EstimateItem.RepairOperationSUBLId, ViewModel.SublItem));
                })
                .DisposeWith(ControlBindings.Value);

            // Runs only while the body labor field has focus and body hours are above zero. Paint
            // labor is filled only when it is null or zero and external-part labor exists. For
            // example, typing 1.5 body hours with no paint hours writes the text of
            // RepairLaborFromExternalParts into the paint field.
            this.WhenAnyValue(x => x.ViewModel.EstimateItem.RepairBodyLaborHours)
                .Where(hrs => (hrs ?? 0) > 0)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(hrs =>
                {
                    if(!_bodyLabor.IsFocused)
                        return;

                    if(ViewModel.EstimateItem.RepairPaintLaborHours != null && ViewModel.EstimateItem.RepairPaintLaborHours > 0)
                        return;
                    if(ViewModel.RepairLaborFromExternalParts != null)
                        ViewModel.EstimateItem.RepairPaintLaborHoursField = ViewModel.RepairLaborFromExternalParts.ToString();
                })
                .DisposeWith(ControlBindings);

            // SaveCommand yields a bool. True pops this fragment off the back stack, and false
            // keeps the screen open.
            this.WhenAnyObservable(x => x.ViewModel.SaveCommand)
                .Where(done => done)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => FragmentManager.PopBackStack())
                .DisposeWith(ControlBindings);

            // Each InitializeCommand result is passed first to BindReplListView and then, by the
            // next subscription, to BindRIListView, in that order.
            this.WhenAnyObservable(x => x.ViewModel.InitializeCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(BindReplListView)
                .DisposeWith(ControlBindings);

            this.WhenAnyObservable(x => x.ViewModel.InitializeCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(BindRIListView)
                .DisposeWith(ControlBindings);

            // InitializeCommand runs once for each distinct non-null view model instance. A null
            // or repeated instance does not run it again.
            this.WhenAnyValue(x => x.ViewModel)
                .IsNotNull()
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .InvokeCommand(ViewModel, vm => vm.InitializeCommand)
                .DisposeWith(ControlBindings);
                
		}
		#endregion
	}
}
