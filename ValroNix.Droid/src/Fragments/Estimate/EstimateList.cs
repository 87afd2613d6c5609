/*
 * Android fragment that shows a paged, grouped list of estimates and turns view-model command
 * results into dialogs, toasts and fragment switches. SetupUserInterface finds the controls and
 * adds the list footer. BindControls wires the view model's properties and commands to those
 * controls. OnResume re-runs the version check and the list load each time the fragment comes
 * back. Most flows take two steps: a gesture (menu item, long press, VIN scan) executes a command,
 * and a separate WhenAnyObservable subscription reacts to that command's output, often with a
 * modal confirmation that runs a further command. Several subscriptions write the scan button's
 * enabled state, so the latest one to fire decides it.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Android.OS;
using Android.App;
using Android.Widget;
using Android.Views;
using EightBot.BigBang.Droid.Fragments;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;
using System.Reactive.Disposables;
using Android.Content;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Extensions;
using ValroNix.Droid.AdapterViews.Estimates;
using Splat;
using ValroNix.MobileCore.Values;
using ValroNix.Droid.Extensions;
using EightBot.BigBang.Droid.Adapters;
using EightBot.BigBang.Droid.Enums;
using ValroNix.Droid.Fragments.Techs;
using EightBot.BigBang.Droid.Views;
using ZXing.Mobile;
using System.Collections.Generic;
using ZXing;
using ValroNix.Droid.Views;
using ValroNix.MobileCore.Interfaces;
using System.Threading.Tasks;


namespace ValroNix.Droid.Fragments.Estimate
{
	/// <summary>
	/// Implements IEstimateListRemoveProjectAndSite so the view model created in the constructor
	/// can ask this fragment for the confirmation in RemoveProjectAndSite.
	/// </summary>
	public class EstimateList : SupportFragmentBase<MobileCore.ViewModels.Estimates.EstimateList>, IEstimateListRemoveProjectAndSite
    {
        private Button scanVin;
        /// <summary>
        /// PagedListView2 exposes LoadMoreItems, which drives the paging subscription in
        /// BindControls.
        /// </summary>
        private PagedListView2 listView;
        private View listViewFooter;
        private ProgressBar loading;
        private FrameLayout searchBoxFrame;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText searchBox;
        private ImageView searchBoxClear;
        private TextView listBackground;
        /// <summary>
        /// Lets the DisplaySearchBar subscription tell its first value, which only sets visibility,
        /// apart from later hides, which also clear the filter and reload.
        /// </summary>
        private bool _searchBarInitiated = false;

		/// <summary>
		/// Created in BindControls; the click and long-press handlers index into it by list
		/// position to find the tapped summary.
		/// </summary>
		private GroupedReactiveListAdapter<GroupedEstimatesViewModel, GroupedEstimatesViewModel, EstimateListSummary> listAdapter;

		IMenuItem filterMenuItem;
		IMenuItem addMenuItem;

		int previousLastItem = -1;

		public EstimateList()
		{
			// The fragment passes itself to the view model, which gives the view model access to
			// RemoveProjectAndSite.
			ViewModel = new MobileCore.ViewModels.Estimates.EstimateList(this);
		}

		public override void OnResume()
		{
			base.OnResume();

            // The footer added in SetupUserInterface is taken off here so the list starts without
            // it; the IsLoadingMore subscription adds it back only while another page loads. The
            // null checks skip this when the views were not set up.
            if (listView != null && listViewFooter != null)
            {
                listView.RemoveFooterView(listViewFooter);
            }

			// Each resume checks again for a newer app version and reloads the list, so the list
			// is refreshed every time the fragment returns.
			ViewModel.CheckVersionUpgradeCommand.Execute("android");
            ViewModel.LoadCommand.Execute(null);

			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);

			//HACK - allows back button to work when project/site list
			HasOptionsMenu = true;

			//HACK - without maintaining bindings here, bindings lost when go to 'view'
			MaintainBindings = false;
		}


		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{

			Activity.MenuInflater.Inflate(Resource.Menu.estimate_list_menu, menu);

			filterMenuItem = menu.FindItem(Resource.Id.filter_estimates_action);

			// The add item starts disabled and dimmed; the AddOrViewEstimates merge in
			// BindControls enables it once CreateOptionsMenuCompleted fires, because the item does
			// not exist before this method runs.
			addMenuItem = menu.FindItem(Resource.Id.add_estimate_action);
			addMenuItem.SetEnabled(false);
			addMenuItem.SetEnabledWithAlpha(false);

			base.OnCreateOptionsMenu(menu, inflater);
		}


		public override void OnPrepareOptionsMenu(IMenu menu)
		{
			if (filterMenuItem != null)
			{
				// The filled icon marks an active filter; the null chain falls back to the empty
				// icon when no filter object exists yet.
				if (ViewModel != null && ViewModel.EstimateListFilter != null && ViewModel.EstimateListFilter.Filter != null && ViewModel.EstimateListFilter.Filter.IsFiltering)
				{
					filterMenuItem.SetIcon(Resource.Drawable.filter_filled_white);
				}
				else
				{
					filterMenuItem.SetIcon(Resource.Drawable.filter_empty);
				}
			}

			base.OnPrepareOptionsMenu(menu);
		}


		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Returning true marks the item as handled; ids not listed fall through to the base
			// implementation.
			switch (item.ItemId)
			{
				case Resource.Id.filter_estimates_action:
					ViewModel.FilterEstimatesCommand.Execute(null);
					return true;
				case Resource.Id.filter_action:
					ViewModel.FilterCommand.Execute(null);
					return true;
				case Resource.Id.add_estimate_action:
					ViewModel.AddEstimateCommand.Execute(null);
					return true;
			}

			return base.OnOptionsItemSelected(item);
		}


		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Inflating with a null root means the layout's root layout_ attributes are not
			// resolved against the container.
			return inflater.Inflate(Resource.Layout.estimate_list, null);
		}

		protected override void SetupUserInterface(View view)
		{
			Activity.ActionBar.Title = Strings.EstimateList_Title;

			// Each control is registered with ControlReferences so it is disposed along with the
			// others.
			searchBoxFrame = view.FindViewById<FrameLayout>(Resource.Id.searchBoxFrame).DisposeWith(ControlReferences);
            searchBox = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.searchBox).DisposeWith(ControlReferences);
            searchBoxClear = view.FindViewById<ImageView>(Resource.Id.searchBoxClear).DisposeWith(ControlReferences);
            scanVin = view.FindViewById<Button>(Resource.Id.scanVin).DisposeWith(ControlReferences);

            // The scan button stays disabled until the AddOrViewEstimates and IsLoading
            // subscriptions set it.
            scanVin.Enabled = false;

			listView = view.FindViewById<PagedListView2>(Resource.Id.list).DisposeWith(ControlReferences);

			// The footer row shown while more pages load comes from its own layout; if no inflater
			// is returned, listViewFooter stays null and the footer subscription filters itself
			// out.
			var inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
			if (inflater != null)
			{
				listViewFooter = inflater.Inflate(Resource.Layout.footer_listview_button, null, false).DisposeWith(ControlReferences);

				listView.AddFooterView(listViewFooter);
			}

            listBackground = view.FindViewById<TextView>(Resource.Id.listBackground).DisposeWith(ControlReferences);
            listBackground.Text = Strings.EstimateList_EmptyList;

			loading = view.FindViewById<ProgressBar>(Resource.Id.loading).DisposeWith(ControlReferences);
		}

		protected override void BindControls()
		{
			// A non-empty stored newVehicleVin is overwritten with an empty string, so a later
			// bind does not see the value again.
			if (!string.IsNullOrEmpty(GetPassingObject<string>("newVehicleVin")))
			{
				SavePassingObject("newVehicleVin", string.Empty);
			}

			#region Title Bar Text

			// The action bar title follows the view model's Title and replaces the fixed title set
			// in SetupUserInterface.
			this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
				.DisposeWith(ControlBindings.Value);

			#endregion

			#region SearchBar and ListView Bindings

			// OpenEstimates is a list of groups: each group is its own header view model (oe =>
			// oe), and its Items become the rows under that header.
			this.listView
				.Bind(listAdapter = new GroupedReactiveListAdapter<GroupedEstimatesViewModel, GroupedEstimatesViewModel, EstimateListSummary>(
					ViewModel.OpenEstimates, oe => oe, oe => oe.Items,
					createHeaderView: (viewModel, parent) => new EstimateHeaderView(viewModel, Activity, parent),
					createItemView: (viewModel, parent) => new EstimateListSummaryView(viewModel, Activity, parent)
				).DisposeWith(ControlBindings))
				.DisposeWith(ControlBindings.Value);

			#region SearchBar

			// The two-way bind keeps SearchBarFilter and the text box in step; the text is applied
			// to the list only when LoadCommand runs, such as on the keyboard's Search action
			// below.
			this.Bind(ViewModel, vm => vm.SearchBarFilter, c => c.searchBox.Text)
				.DisposeWith(ControlBindings.Value);

			// Only the keyboard's Search action passes the filter; it hides the keyboard and
			// reloads using the current SearchBarFilter.
			Observable.FromEventPattern<EventHandler<TextView.EditorActionEventArgs>, TextView.EditorActionEventArgs>(
				x => searchBox.EditorAction += x,
				x => searchBox.EditorAction -= x)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Where(a => a.EventArgs.ActionId == Android.Views.InputMethods.ImeAction.Search)
				.Subscribe(_ =>
				{
					this.Activity.DismissKeyboard();
					ViewModel.LoadCommand.Execute(null);
				})
				.DisposeWith(ControlBindings.Value);

			
            // Tapping scanVin executes ScanVinCommand; the scan itself runs in the subscription to
            // that command further down.
            this.BindCommand(ViewModel, vm => vm.ScanVinCommand, c => c.scanVin)
			    .DisposeWith(ControlBindings.Value);

			// Reset on every bind so the first value WhenAnyValue emits only sets visibility. For
			// example, a first value of false just hides the box; a later change to false also
			// empties SearchBarFilter and reloads.
			_searchBarInitiated = false;
			this.WhenAnyValue(x => x.ViewModel.DisplaySearchBar)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(displaySearchBar =>
				{
					searchBoxFrame.Visibility = displaySearchBar ? ViewStates.Visible : ViewStates.Gone;
                    // The search box and the scan button swap places, so exactly one of them is
                    // visible.
                    scanVin.Visibility = !displaySearchBar ? ViewStates.Visible : ViewStates.Gone;

					if (!displaySearchBar && _searchBarInitiated)
					{
						ViewModel.SearchBarFilter = string.Empty;
						ViewModel.LoadCommand.Execute(null);
					}

					_searchBarInitiated = true;
				})
				.DisposeWith(ControlBindings.Value);

			#endregion

			#endregion

			#region Action Bar Buttons
            
			// AddEstimateCommand only signals here; navigation happens after the monthly limit
			// check and passes the current project and site ids to EstimatesMenu.
			this.WhenAnyObservable(x => x.ViewModel.AddEstimateCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async _ =>
                {
					bool noEstimatesAvailable = await BasicUserReachedEstimateLimit();

					if (noEstimatesAvailable)
					{
						return;
					}

					SwitchToFragment(new Estimate.EstimatesMenu(null, ViewModel.CurrentProjectId, ViewModel.CurrentSiteId));
				})
				.DisposeWith(ControlBindings.Value);

			#endregion

			#region Scan VIN

			this.WhenAnyObservable(x => x.ViewModel.ScanVinCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async _ =>
				{
					try
					{
						// The scan stops here when the limit check reports that the monthly limit
						// is reached.
						bool noEstimatesAvailable = await BasicUserReachedEstimateLimit();

						if (noEstimatesAvailable)
						{
							return;
						}

						// Bindings are kept while the scanner is on screen; OnResume sets the flag
						// back to false.
						MaintainBindings = true;

						var scanner = new MobileBarcodeScannerCustom();
						// TryHarder asks ZXing for a slower, more thorough decode; the formats
						// list limits detection to these four symbologies.
						var options = new MobileBarcodeScanningOptions
						{
							TryHarder = true,
							PossibleFormats = new List<BarcodeFormat>
							{
								BarcodeFormat.CODE_39, // most common barcode format for vins
								BarcodeFormat.CODE_128,
								BarcodeFormat.DATA_MATRIX,
								BarcodeFormat.QR_CODE
							},
							CameraResolutionSelector = (availableResolutions) =>
							{
								// Picks the widest resolution the camera offers; an empty list
								// makes FirstOrDefault return null.
								return availableResolutions
									.OrderByDescending(x => x.Width)
									.FirstOrDefault();
							}

						};

						var result = await scanner.Scan(Activity, options);

						// A null result or empty text does nothing.
						if (result != null && !string.IsNullOrEmpty(result.Text))
						{
							var vinResult = result.Text;

							//HACK - if is QR code and contains a comma, the vin is before the ','
							if (result.BarcodeFormat == BarcodeFormat.QR_CODE && vinResult.IndexOf(',') > 0)
							{
								// Example: text "ABC123,XYZ" becomes "ABC123"; a comma at index 0
								// fails the > 0 test and leaves the text whole.
								vinResult = vinResult.Substring(0, vinResult.IndexOf(','));
							}

							ViewModel.VinScannedCommand.Execute(vinResult);
						}
					}
					catch (Exception ex)
					{
						// Any exception from the limit check, scanner setup or scan shows its
						// message appended to the scan-failed text.
						Toast.MakeText(Activity, Strings.Exception_ScanFailed + ex.Message, ToastLength.Long).Show();
					}
				})
				.DisposeWith(ControlBindings.Value);

			#endregion
			#region Scan VIN Responses
			this.WhenAnyObservable(x => x.ViewModel.InvalidVinScanCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
				{
                    Toast.MakeText(Activity, "Invalid VIN Scanned", ToastLength.Long).Show();
                    // Restores the scan button from AddOrViewEstimates after an invalid scan.
                    this.scanVin.Enabled = ViewModel.AddOrViewEstimates;
				})
				.DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(x => x.ViewModel.VehicleNotFoundFromVinScanCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async _ =>
				{
                    // Without a stored VIN there is nothing to offer, so only a toast shows and
                    // the button state is left as it is.
                    if (string.IsNullOrEmpty(ViewModel.MostRecentScannedVin))
					{
						Toast.MakeText(Activity, Strings.Exception_ScanFailed, ToastLength.Long).Show();
						return;
					}

					var alertResult = await ModalAlertDialog.ShowModalAlertViewAsync(
						Activity,
						Strings.EstimateList_CreateNewVehiclePromptTitle,
						string.Format(Strings.EstimateList_CannotFindVehiclePromptMessage, ViewModel.MostRecentScannedVin),
						Strings.Common_Yes,
						null,
						Strings.Common_No,
						Colors.Orange.ToNative()
					);

					// Left is Yes, which sends the VIN to NavigateToAddEditVehicleOnlyVinCommand,
					// whose subscription below switches fragments. Either answer then resets the
					// scan button from AddOrViewEstimates.
					if (alertResult == SelectedModalAlertViewButton.Left)
					{
                        ViewModel.NavigateToAddEditVehicleOnlyVinCommand.Execute(ViewModel.MostRecentScannedVin);
					}
                    this.scanVin.Enabled = ViewModel.AddOrViewEstimates;
				})
				.DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(x => x.ViewModel.NewVehicleFoundFromVinScanCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
				{
                    // Same empty-VIN guard as above; otherwise a new estimate is created at once,
                    // with no prompt.
                    if (string.IsNullOrEmpty(ViewModel.MostRecentScannedVin))
					{
						Toast.MakeText(Activity, Strings.Exception_ScanFailed, ToastLength.Long).Show();
						return;
					}

					//create new estimate
                    ViewModel.CreateNewEstimateFromScannedVinCommand.Execute(null);
                    this.scanVin.Enabled = ViewModel.AddOrViewEstimates;
				})
				.DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(x => x.ViewModel.OldVehicleFoundFromVinScanCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async _ =>
				{
					var alertResult = await ModalAlertDialog.ShowModalAlertViewAsync(
						Activity,
						"Previous Estimate Found",
						"This vehicle is already being estimated. Would you like to create a new estimate or view a previous estimate?",
                        "Create New",
                        "View Previous",
                        null,
                        Colors.Orange.ToNative()
					);

					// Left creates a new estimate and Primary (the second button) filters the list to this VIN.
					// Dismissing the dialog any other way does nothing.
					if (alertResult == SelectedModalAlertViewButton.Left)
					{
						ViewModel.CreateNewEstimateFromScannedVinCommand.Execute(null);
					}
                    else if (alertResult == SelectedModalAlertViewButton.Primary)
					{
						ViewModel.FilterByVinCommand.Execute(null);
					}
				})
				.DisposeWith(ControlBindings.Value);

			#endregion

			// A tap looks up the row in the adapter by position; a null entry is ignored, and
			// otherwise the summary's own AcceptCommand handles the tap.
			this.listView.Events().ItemClick
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(args =>
				{
					var estimate = this.listAdapter[args.Position];
					if (estimate == null)
					{
						return;
					}

					estimate.AcceptCommand.Execute(null);
				})
				.DisposeWith(ControlBindings.Value);

			// A long press builds a context menu for the estimate, hides the options that do not
			// apply, awaits a choice and runs it; the using block disposes the menu after the
			// awaited choice.
			this.listView.Events().ItemLongClick
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async args =>
				{
					var estimate = this.listAdapter[args.Position];
					if (estimate == null)
					{
						return;
					}

					using (var popupMenu = new PopupMenu(Activity, args.View))
					{
                        popupMenu.Inflate(Resource.Menu.popup_estimate);

						//hide RO option if the est already has one
						if (estimate.ROStatus != null)
						{
							var checkIn = popupMenu.Menu.FindItem(Resource.Id.checkIn);
							checkIn.SetEnabled(false);
							checkIn.SetVisible(false);
						}

						//hide unassign prj/site option if not assigned to a prj/site
                        if (estimate.ProjectId == null && estimate.SiteId == null)
						{
							var removeUnassign = popupMenu.Menu.FindItem(Resource.Id.unassignProjectSite);
							removeUnassign.SetEnabled(false);
							removeUnassign.SetVisible(false);
						}

						//hide 'Check-in' and 'Assign' option if cannot more estimates
						if (!estimate.MoreVisible)
						{
							// Check-in may already be hidden by the RO check above; hiding it a
							// second time has no further effect.
							var checkIn = popupMenu.Menu.FindItem(Resource.Id.checkIn);
                            checkIn.SetEnabled(false);
							checkIn.SetVisible(false);

                            var assign = popupMenu.Menu.FindItem(Resource.Id.assignProjectSite);
							assign.SetEnabled(false);
							assign.SetVisible(false);
						}

						//hide tech assignments if both are false
						if (!ViewModel.TechAssignmentsVisible)
						{
							// TechAssignmentsVisible is a view-model-wide flag rather than a
							// per-estimate one, so both tech options are dropped for every row
							// together.
							var assignTechs = popupMenu.Menu.FindItem(Resource.Id.assignTechs);
							assignTechs.SetEnabled(false);
							assignTechs.SetVisible(false);

							var unassignTechs = popupMenu.Menu.FindItem(Resource.Id.unassignTechs);
							unassignTechs.SetEnabled(false);
							unassignTechs.SetVisible(false);
						}

                        // Awaits the user's choice; a null result runs nothing.
                        IMenuItem selectedItem = await ModalPopupMenu.ShowModalPopupMenuAsync(Activity, popupMenu);
                        if (selectedItem != null)
						{
							switch (selectedItem.ItemId)
							{
                                case Resource.Id.checkIn:
									// Check-in goes through GetRepairOrderConfirmationCommand,
									// whose subscription asks for confirmation before
									// CreateRepairOrderCommand runs with the same id.
									ViewModel.GetRepairOrderConfirmationCommand.Execute(estimate.Id);
                                    break;
                                case Resource.Id.assignProjectSite:
									// Invoiced estimates cannot be assigned; the OK-only dialog is
									// awaited and nothing else happens.
									if (estimate.HasInvoice)
									{
										await ModalAlertDialog.ShowModalAlertViewAsync(
											Activity,
											"Cannot Assign Estimate",
											"This estimate has already been invoiced. Please void any invoices before assigning the estimate.",
											Strings.Common_Ok
										);
									}
									else
									{
										SwitchToFragment(new EstimateListProjectSiteSelection(estimate));
									}                                  
									break;
                                case Resource.Id.assignTechs:
									// Payable invoices block tech changes; otherwise the
									// AssignTechsCommand subscription opens TechAccountList for
									// this id.
									if (estimate.HasPayableInvoices)
									{
										await ModalAlertDialog.ShowModalAlertViewAsync(
											Activity,
											"Cannot Assign Techs",
											"Payables have already been invoiced for this estimate.\nIn order to edit the assignments, the invoices must be voided.\n\nTo view the commissions, see the payable invoices within the Accounting section of the app.",
											Strings.Common_Ok
										);
									}
									else
									{
										ViewModel.AssignTechsCommand.Execute(estimate.Id);
									}

									break;
                                case Resource.Id.unassignTechs:
									if (estimate.HasPayableInvoices)
									{
										await ModalAlertDialog.ShowModalAlertViewAsync(
											Activity,
											"Cannot Unassign Techs",
											"Payables have already been invoiced for this estimate.\nIn order to edit the assignments, the invoices must be voided.",
											Strings.Common_Ok
										);
									}
									else
									{
										var confirmUnassignTechsResult = await ModalAlertDialog.ShowModalAlertViewAsync(
											Activity,
											"Confirm Delete",
											"This will remove all assigned techs and all associated commissions from this vehicle.\n\nAre you sure?",
											Strings.Common_Yes,
											null,
											Strings.Common_No,
											Colors.AlertRed.ToNative()
										);

										// Only Yes removes the techs; the UnassignTechsCommand
										// subscription reports a failure.
										if (confirmUnassignTechsResult == SelectedModalAlertViewButton.Left)
										{
											ViewModel.UnassignTechsCommand.Execute(estimate.Id);
										}
									}
                                    break;
                                case Resource.Id.delete:
									if (estimate.HasInvoice)
									{
										await ModalAlertDialog.ShowModalAlertViewAsync(
											Activity,
											"Cannot Delete Estimate",
											"This estimate has already been invoiced. Please void any invoices before deleting the estimate.",
											Strings.Common_Ok
										);
									}
									else
									{
										// Estimates without an invoice are deleted through the
										// row's own DeleteCommand.
										estimate.DeleteCommand.Execute(null);
									}
									break;
								case Resource.Id.unassignProjectSite:
									var confirmRemove = await ModalAlertDialog.ShowModalAlertViewAsync(
										Activity,
										"Unassign Project/Site",
										"Are you sure you would like to remove this estimate from this project?",
										Strings.Common_Yes,
										null,
                                        Strings.Common_No
                                    );
									// Left is Yes; No or dismissing the dialog keeps the
									// assignment.
									if (confirmRemove == SelectedModalAlertViewButton.Left)
									{
										ViewModel.RemoveFromProjectSiteCommand.Execute(estimate.Id);
									}									
                                    break;
							}
						}
					}
				})
				.DisposeWith(ControlBindings.Value);

			// Second step of check-in: the id emitted by GetRepairOrderConfirmationCommand reaches
			// CreateRepairOrderCommand only after Yes.
			this.WhenAnyObservable(x => x.ViewModel.GetRepairOrderConfirmationCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async (estimateId) =>
				{
					var confirmROResult = await ModalAlertDialog.ShowModalAlertViewAsync(
						Activity,
						"Are You Sure?",
						"Do you want to mark this vehicle arrived at shop?",
						Strings.Common_Yes,
						null,
                        Strings.Common_No,
                        Colors.Orange.ToNative()
					);

					if (confirmROResult == SelectedModalAlertViewButton.Left)
					{
						ViewModel.CreateRepairOrderCommand.Execute(estimateId);
					}
				})
				.DisposeWith(ControlBindings.Value);

			// CreateRepairOrderCommand yields a success flag; only true shows a toast, and false
			// is silent here.
			this.WhenAnyObservable(x => x.ViewModel.CreateRepairOrderCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe((success) =>
				{
					if (success)
					{
						Toast.MakeText(Activity, Strings.EstimateList_VehicleApprovedForRepairs, ToastLength.Long).Show();
					}
				})
				.DisposeWith(ControlBindings.Value);

			// Same confirm-then-execute pattern for VehicleCheckInCommand, whose bool result the
			// next subscription reports with a toast only on true.
			this.WhenAnyObservable(x => x.ViewModel.GetVehicleCheckInConfirmationCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async (estimateId) =>
                {
					var confirmVehicleCheckInResult = await ModalAlertDialog.ShowModalAlertViewAsync(
						Activity,
						"Are You Sure?",
						"Checking in a vehicle will generate an RO for this vehicle.  Are you sure you would like to check-in this vehicle?",
						Strings.Common_Yes,
						null,
                        Strings.Common_No,
                        Colors.Orange.ToNative()
					);

					if (confirmVehicleCheckInResult == SelectedModalAlertViewButton.Left)
					{
						ViewModel.VehicleCheckInCommand.Execute(estimateId);
					}
                })
                .DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(x => x.ViewModel.VehicleCheckInCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe((success) =>
				{
					if (success)
					{
						Toast.MakeText(Activity, Strings.EstimateList_VehicleCheckedIn, ToastLength.Long).Show();
					}
				})
				.DisposeWith(ControlBindings.Value);

			#region Search Bar Clear Button

			// Clearing empties the text box, which the two-way binding carries to SearchBarFilter,
			// and then reloads the list.
			Observable.FromEventPattern(
				x => this.searchBoxClear.Click += x,
				x => this.searchBoxClear.Click -= x
			)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(args =>
				{
					if (searchBox != null)
					{
						searchBox.Text = string.Empty;
					}

					ViewModel.LoadCommand.Execute(null);
				})
				.DisposeWith(ControlBindings.Value);

			#endregion

			// Each emitted estimate id opens the tech list for that estimate.
			this.WhenAnyObservable(x => x.ViewModel.AssignTechsCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe((estimateId) => {
					SwitchToFragment(new TechAccountList(estimateId));
				})
				.DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(x => x.ViewModel.UnassignTechsCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async (success) => 
				{
					// Only a failure is reported; success shows no message.
					if (!success)
					{
						await ModalAlertDialog.ShowModalAlertViewAsync(
							Activity,
							"Delete Failed",
							Strings.AlertMessage_NetworkErrorCheckConnection,
							Strings.Common_Ok,
						    null,
						    null,
                            Colors.Orange.ToNative()
						);
					}
				})
                .DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(x => x.ViewModel.CheckDeleteCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async (id) =>
				{
					// A negative id means there is nothing to delete, so no dialog is shown.
					if (id < 0)
					{
						return;
					}

					var confirmDeleteResult = await ModalAlertDialog.ShowModalAlertViewAsync(
						Activity,
						"Delete Estimate",
						"Are you sure you want to delete this estimate?",
						Strings.Common_Yes,
						null,
                        Strings.Common_No,
                        Colors.AlertRed.ToNative()
					);

					if (confirmDeleteResult == SelectedModalAlertViewButton.Left)
					{
						ViewModel.DeleteEstimateCommand.Execute(id);
					}
				})
                .DisposeWith(ControlBindings.Value);

			#region Navigation Bindings

			// The first tuple item goes to EstimatesMenu and the second to AddEditVehicle;
			// View.Post defers the switch until the current UI message has finished.
			this.WhenAnyObservable(x => x.ViewModel.NavigateToAddEditVehicleCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe((ids) => {

					//HACK: ListView.BringToFront() works similarly. but the attached data seemed to get lost.
					//      despite the layout not being what we want this works but.. any reason why not do this...?
					//      guess could just put busyindicator on header

					this.View.Post(() =>
					{
                        SwitchToFragments(
						    new Estimate.EstimatesMenu(ids.Item1),
						    new AddEditVehicle(ids.Item2)
					    );
					});
                })
                .DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(x => x.ViewModel.NavigateToAddEditVehicleOnlyVinCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe((args) =>
				{
					// A null tuple means there is no target, so nothing opens.
					if (args == null)
					{
						return;
					}

					//HACK: ListView.BringToFront() works similarly. but the attached data seemed to get lost.
					//      despite the layout not being what we want this works but.. any reason why not do this...?
					//      guess could just put busyindicator on header

					this.View.Post(() =>
					{

                        SwitchToFragments(
							new Estimate.EstimatesMenu(args.Item1),
							new AddEditVehicle(args.Item2)
						);
					});
				})
                .DisposeWith(ControlBindings.Value);


            // Opens EstimatesMenu for the emitted estimate id.
            this.WhenAnyObservable(x => x.ViewModel.ViewEstimateCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(estimateId =>
				{
					SwitchToFragment(new Estimate.EstimatesMenu(estimateId));
				})
                .DisposeWith(ControlBindings.Value);

            #endregion

            #region Actvity Indicator & VIN Scanning State

			// Disables the scan button during a scan; the IsLoading and AddOrViewEstimates
			// subscriptions also write Enabled, so the last one to fire decides.
			this.WhenAnyValue(x => x.ViewModel.VinScanning)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(vinScanning =>
				{
					scanVin.Enabled = !vinScanning;
				})
				.DisposeWith(ControlBindings.Value);

			this.WhenAnyValue(x => x.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoading =>
				{
					loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;

                    // The button is enabled only when nothing is loading and the view model allows
                    // adding or viewing estimates.
                    scanVin.Enabled = !isLoading && ViewModel.AddOrViewEstimates;
				})
				.DisposeWith(ControlBindings.Value);

			// The Where runs before ObserveOn and drops load-more requests while any load is
			// running or NextPageLoaded is true, so only one page request runs at a time.
			this.WhenAnyObservable(x => x.listView.LoadMoreItems)
				.Where(x => !ViewModel.IsLoading && !ViewModel.IsLoadingMore && !ViewModel.NextPageLoaded)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(args =>
				{
					ViewModel.LoadMoreEstimatesCommand.Execute(null);
				})
				.DisposeWith(ControlBindings.Value);

            #endregion

            #region Update Version

			this.WhenAnyObservable(x => x.ViewModel.CheckVersionUpgradeCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async (updateAvailable) =>
				{
					// The command's bool result says whether an update exists; false does nothing.
					if (!updateAvailable)
					{
						return;
					}

					var updateVersionResult = await ModalAlertDialog.ShowModalAlertViewAsync(
						Activity,
						"New Version Available",
						"A new version of the app exists.  To ensure you are using the latest version, hit the “Update” button below.",
						"Update",
                        null,
						"Cancel",
						Colors.Orange.ToNative()
					);

					if (updateVersionResult == SelectedModalAlertViewButton.Left)
					{
						var packageName = Activity.PackageName;

						// Tries the store app's market scheme first; if no activity handles it,
						// ActivityNotFoundException is caught and the store's web page opens
						// instead.
						try
						{
							StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName)));
						}
						catch (ActivityNotFoundException)
						{
							StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + packageName)));
						}
					}
				})
                .DisposeWith(ControlBindings.Value);

			#endregion

			#region FooterView Bindings

			// The footer is added while a further page loads and removed otherwise; the Where
			// drops changes when no footer was inflated.
			this.WhenAnyValue(x => x.ViewModel.IsLoadingMore)
				.Where(x => listViewFooter != null)
                .ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe((isLoadingMore) =>
				{                   
					if (isLoadingMore)
					{
						listView.AddFooterView(listViewFooter);
					}
					else
					{
						listView.RemoveFooterView(listViewFooter);
					}
				})
                .DisposeWith(ControlBindings.Value);
            
			#endregion

            #region Action Bar Buttons Bindings

			this.WhenAnyObservable(x => x.ViewModel.NavigateToEstimateListFilterCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Passes the same EstimateListFilter instance that OnPrepareOptionsMenu reads
                    // to pick the filter icon.
                    SwitchToFragment(new Estimate.EstimateListFilter(ViewModel.EstimateListFilter));
                })
                .DisposeWith(ControlBindings.Value);

			#endregion

			#region Empty List Indicator

			var loadingObserver = this.WhenAnyValue(x => x.ViewModel.IsLoading);
			var loadingMoreObserver = this.WhenAnyValue(x => x.ViewModel.IsLoadingMore);
			var estimateObserver = this.WhenAnyValue(x => x.ViewModel.EstimateCount);
			// CombineLatest emits once each source has a value and again on every change. For
			// example, IsLoading false, IsLoadingMore false and EstimateCount 0 show the
			// empty-list text; any other mix hides it. Invisible keeps its layout space.
			Observable.CombineLatest(loadingObserver, loadingMoreObserver, estimateObserver,
					(IsLoading, IsLoadingMore, EstimateCount) => new { IsLoading, IsLoadingMore, EstimateCount })
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(x =>
				{
                    listBackground.Visibility = !x.IsLoading && !x.IsLoadingMore && x.EstimateCount == 0 ? ViewStates.Visible : ViewStates.Invisible;
				})
				.DisposeWith(ControlBindings.Value);
			#endregion

			#region Menu Item Bindings

			//HACK - with ListAdapter Binding doing this way b/c when used MenuItemExtensionBindings
			//		items wouldn't register - somehow binding would complete so as to not allow reaction methods
			//		subscribing used override with all observables after the base() method.. since the binding was completed..
			Observable.Merge(
					this.WhenAnyValue(x => x.ViewModel.AddOrViewEstimates),
					this.WhenAnyObservable(x => x.ViewModel.LoadCommand).Select(_ => ViewModel.AddOrViewEstimates),
					this.WhenAnyObservable(x => x.CreateOptionsMenuCompleted).Select(_ => ViewModel.AddOrViewEstimates)
				)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe((enabled) =>
				{
					// Three triggers re-apply AddOrViewEstimates: its own changes, each
					// LoadCommand result, and menu creation, which is when addMenuItem first
					// exists. The null-conditional calls cover values that arrive before then.
					scanVin.Enabled = enabled;
					addMenuItem?.SetEnabled(enabled);
					addMenuItem?.SetEnabledWithAlpha(enabled);//HACK - event if disable still opaque, this fixes that
				}).DisposeWith(ControlBindings);
			
			#endregion
		}

		/// <summary>
		/// Builds the fragment with its view model given a project and, optionally, a site; site
		/// defaults to null.
		/// </summary>
		public static EstimateList EstimateListWithProjectAndSiteFilter(MobileCore.ViewModels.Projects.Project project, MobileCore.ViewModels.Sites.Site site = null)
		{
			var estimateList = new EstimateList();
			estimateList.ViewModel.SetProjectSiteFilter(project, site);
			return estimateList;
		}

		/// <summary>
		/// Counts the estimates in ViewModel.AllEstimates whose CreatedDate falls in the current
		/// local month and year. One below MonthlyFreeEstimatesWarning shows a warning but still
		/// returns false; at or above MonthlyFreeEstimatesLimit it shows the limit dialog and
		/// returns true, which the callers treat as stop. The warning test runs first and is an
		/// exact match, so it fires at one count only: with a warning value of 5 it shows at 4
		/// estimates, not at 3 or 5.
		/// </summary>
		protected async Task<bool> BasicUserReachedEstimateLimit()
		{
			//HACK - not how this should be done
			var estimatesThisMonth = ViewModel.AllEstimates
				.Where(e => e.CreatedDate.Month == DateTime.Now.Month && e.CreatedDate.Year == DateTime.Now.Year)
				.Count();

			if (estimatesThisMonth == (ViewModel.MonthlyFreeEstimatesWarning - 1))
			{
				await ModalAlertDialog.ShowModalAlertViewAsync(
					Activity,
					"Approaching Monthly Limit",
					"Thank you for using ValroNix.  We wanted to let you know that you have 2 free estimates left for the current month.  If you want to write more, please upgrade to a paid subscription.",
					Strings.Common_Ok
				);

				return false;
			}
			else if (estimatesThisMonth >= ViewModel.MonthlyFreeEstimatesLimit)
			{
				await ModalAlertDialog.ShowModalAlertViewAsync(
					Activity,
					"Monthly Limit Reached",
					"Thank you for using ValroNix!  You have used all 10 of your free estimates for the month.  If you would like to create more estimates and use other features of the app, please upgrade your account by going to our website.",
					Strings.Common_Ok
				);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns true only when the first (Ok) button is chosen; Cancel or any other way of
		/// closing the dialog returns false.
		/// </summary>
		public async Task<bool> RemoveProjectAndSite()
		{
			var result = await ModalAlertDialog.ShowModalAlertViewAsync(
				Activity,
				"Remove Selected Project and Site",
				"Estimates will no longer be automatically added to projects and sites",
				"Ok",
				null,
				"Cancel"
			);

			return result == SelectedModalAlertViewButton.Left;
		}
    }
}
