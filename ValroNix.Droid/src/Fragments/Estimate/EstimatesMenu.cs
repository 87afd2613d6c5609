/*
 * Drives the Android screen for one estimate: a grid of tiles that open related screens, running
 * totals, export and invoice buttons, and action-bar items for locking the estimate and for its
 * repair order (RO). Each constructor builds the shared view model and asks it to load the
 * estimate, and OnResume asks again. SetupUserInterface looks up the views into fields, and
 * BindControls then uses those fields, so the lookups must come first. BindControls pushes
 * view-model values into the views and turns each command's output into a dialog or a
 * SwitchToFragment call. Action-bar items are found only in OnPrepareOptionsMenu, and view-model
 * changes call InvalidateOptionsMenu so that method runs again.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;

using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ValroNix.MobileCore.ViewModels.Estimates;
using EightBot.BigBang.Droid.Fragments;
using ReactiveUI;
using System.Reactive.Linq;
using ValroNix.Droid.Extensions;
using EightBot.BigBang.Droid.Extensions;
using ValroNix.Droid.Themes;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Views;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.Droid.Enums;
using ValroNix.Models;
using ValroNix.Droid.Fragments.Invoicing;
using ValroNix.Droid.Fragments.Photos;
using ValroNix.Models.Enums;
using Android.Support.V4.App;
using System.Reactive.Disposables;
using Splat;

namespace ValroNix.Droid.Fragments.Estimate
{
	/// <summary>
	/// The type argument is the shared view model of the same name; every value shown and every
	/// navigation decision comes from it.
	/// </summary>
	public class EstimatesMenu : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Estimates.EstimatesMenu>
	{
		/// <summary>
		/// These three menu items stay null until OnPrepareOptionsMenu first runs, which is why the
		/// lock-icon subscriptions check lockEstimate for null.
		/// </summary>
		IMenuItem lockEstimate;
		IMenuItem createRO;
		IMenuItem roInspection;
		ImageButton contacts, vehicle, photos, rentarelOperations, assignments, rateTaxes;
		ImageButton insuranceImage, notesImage, emailImage, printImage;

		TextView photosTitle, contactsTitle, supplementTitle, projectAndSiteTitle, laborHours, partsPrice, currentTotal, rentarelTotalPrice, notesTitle, emailTitle, partsPriceTitle;
		/// <summary>
		/// Hidden in SetupUserInterface and shown only while the estimate's ShowExportButtons is
		/// true.
		/// </summary>
		LinearLayout exportButtons;
		Button buttonCccExport, buttonAudatexExport;

		/// <summary>
		/// Shows the image for the current ROStatus; it is Invisible rather than Gone when
		/// RoStatusVisible is false.
		/// </summary>
		ImageView roStatus;

		ProgressBar loading;

		/// <summary>
		/// Switches between "Create New Invoice" and "View/Edit Invoice #n" depending on
		/// HasInvoice; clicks run CreateInvoiceCommand.
		/// </summary>
		StateButton createInvoice;

		/// <summary>
		/// The view model starts loading before any view exists; the WhenAnyValue bindings made
		/// later emit the current values when they subscribe, so the screen picks up whatever was
		/// already loaded.
		/// </summary>
		public EstimatesMenu()
		{
			ViewModel = new ValroNix.MobileCore.ViewModels.Estimates.EstimatesMenu();
			ViewModel.GetEstimateInformationCommand.ExecuteIfCan();
		}

		/// <summary>
		/// Any of the three ids may be null; they go straight to the view model, which later hands
		/// ProjectId and SiteId to AddEditVehicle.
		/// </summary>
		public EstimatesMenu(int? estimateId = null, int? projectId = null, int? siteId = null)
		{
			ViewModel = new ValroNix.MobileCore.ViewModels.Estimates.EstimatesMenu(estimateId, projectId, siteId);
			ViewModel.GetEstimateInformationCommand.ExecuteIfCan();
		}

		/// <summary>
		/// fromInvoice is read back through ViewModel.FromInvoice, so viewing the invoice pops back
		/// to the invoice screen instead of stacking a second InvoiceDetails.
		/// </summary>
		public EstimatesMenu(int? estimateId, bool fromInvoice)
		{
			ViewModel = new ValroNix.MobileCore.ViewModels.Estimates.EstimatesMenu(estimateId, fromInvoice);
			ViewModel.GetEstimateInformationCommand.ExecuteIfCan();
		}

		/// <summary>
		/// The estimate is requested again on each resume, so counts and totals reflect edits made
		/// in child screens after the user comes back.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();

			ViewModel.GetEstimateInformationCommand.ExecuteIfCan();
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			shouldNavigateToVehicle = false;
		}

		/// <summary>
		/// Invalidating the options menu and setting HasOptionsMenu makes Android rebuild the
		/// RoEstimatesMenu items for this fragment; tabs are removed and the action bar returns to
		/// standard mode with an up arrow.
		/// </summary>
		public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, global::Android.OS.Bundle savedInstanceState)
		{
			((Activity)Activity).InvalidateOptionsMenu();

			((Activity)Activity).ActionBar.SetDisplayHomeAsUpEnabled(true);
			((Activity)Activity).ActionBar.RemoveAllTabs();
			((Activity)Activity).ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
			HasOptionsMenu = true;

			// The inflated layout is what this method returns; the base OnCreateView call runs
			// afterwards and its return value is discarded.
			var view = inflater.Inflate(Resource.Layout.EstimateMenu, container, false);
			base.OnCreateView(inflater, container, savedInstanceState);

			return view;
		}

		/// <summary>
		/// The activity's MenuInflater fills the menu here, not the inflater passed in.
		/// </summary>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			((Activity)Activity).MenuInflater.Inflate(Resource.Menu.RoEstimatesMenu, menu);

			base.OnCreateOptionsMenu(menu, inflater);
		}

		/// <summary>
		/// Runs after each InvalidateOptionsMenu, so the items are looked up again and their state
		/// is recomputed from the view model each time. Example: with ROStatus null and
		/// CreateRoVisible true, createRO is visible; once ROStatus becomes Pending it is hidden,
		/// and roInspection appears if RoInspectionVisible is set. All three items are dimmed until
		/// FinishedRequiredInfomation is true.
		/// </summary>
		public override void OnPrepareOptionsMenu(IMenu menu)
		{
			lockEstimate = menu.FindItem(Resource.Id.lockEstimates);
			createRO = menu.FindItem(Resource.Id.createRO);
			roInspection = menu.FindItem(Resource.Id.roInspection);

			createRO.SetVisible(!ViewModel.ROStatus.HasValue && ViewModel.CreateRoVisible);
			createRO.SetEnabledWithAlpha(ViewModel.FinishedRequiredInfomation);

			// Each status has its own icon; a status not listed in the switch keeps the icon it
			// had before.
			if (ViewModel.ROStatus.HasValue)
			{
				switch (ViewModel.ROStatus.Value)
				{
				case ROStatusType.Completed:
					roInspection.SetIcon(Resource.Drawable.ROEstimate);
					break;
				case ROStatusType.Accepted:
					roInspection.SetIcon(Resource.Drawable.ROInspectionBlack);
					break;
				case ROStatusType.Pending:
					roInspection.SetIcon(Resource.Drawable.ROInspectionGreen);
					break;
				case ROStatusType.Rejected:
					roInspection.SetIcon(Resource.Drawable.ROInspectionRed);
					break;
				}
			}

			roInspection.SetVisible(ViewModel.RoInspectionVisible && ViewModel.ROStatus.HasValue);
			roInspection.SetEnabledWithAlpha(ViewModel.FinishedRequiredInfomation);

			lockEstimate.SetEnabledWithAlpha(ViewModel.FinishedRequiredInfomation);

			base.OnPrepareOptionsMenu(menu);
		}

		/// <summary>
		/// The same LockEstimateCommand runs whether the estimate is being locked or unlocked; only
		/// the confirmation title and text depend on IsLocked.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch(item.ItemId)
			{
				case Resource.Id.lockEstimates:
					var lockEstimateTitle = ViewModel.IsLocked ? Strings.EstimatesMenu_UnlockEstimateConfirmationTitle : Strings.EstimatesMenu_LockEstimateConfirmationTitle;
					var lockEstimateMessage = ViewModel.IsLocked ? Strings.EstimatesMenu_UnlockEstimateConfirmationText : Strings.EstimatesMenu_LockEstimateConfirmationText;

					ModalAlertDialog.ShowModalAlertViewAsync(Activity, lockEstimateTitle, lockEstimateMessage, Strings.Common_Yes, null, Strings.Common_No, Colors.Orange.ToNative()).ContinueWith(result =>
						{
							// If the dialog task was canceled or faulted, nothing happens; only
							// Button1 (Yes) runs the command.
							if (result.IsCanceled || result.IsFaulted)
								return;

							if (result.Result == SelectedModalAlertViewButton.Button1)
							{
								ViewModel.LockEstimateCommand.Execute(null);
							}
						});
					break;
				// Nothing changes here; the ApproveROCommand subscription in BindControls asks for
				// confirmation and then runs ProcessApproveROCommand.
				case Resource.Id.createRO:
					ViewModel.ApproveROCommand.Execute(null);
					break;
				// The RO inspection status flow is handled by the ROInspectionCommand subscription
				// in BindControls.
				case Resource.Id.roInspection:
					ViewModel.ROInspectionCommand.Execute(null);
					break;
			}

			// The base result is returned for every item, including those handled above.
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Each control found is added to ControlReferences, so all the references are released
		/// together with that collection.
		/// </summary>
		protected override void SetupUserInterface(global::Android.Views.View view)
		{
			loading = view.FindViewById<ProgressBar>(Resource.Id.loading).DisposeWith(ControlReferences.Value);

			contacts = view.FindViewById<ImageButton>(Resource.Id.projectEstimateInformation)
				.DisposeWith(ControlReferences.Value);
			contacts.AddTouchHighlight(Colors.Orange.ToNative(), Colors.LightGray.ToNative(), 200).DisposeWith(ControlReferences.Value);
			contactsTitle = view.FindViewById<TextView>(Resource.Id.projectEstimateInformationText).DisposeWith(ControlReferences.Value);

			projectAndSiteTitle = view.FindViewById<TextView>(Resource.Id.projectAndSiteText).DisposeWith(ControlReferences.Value);

			photos = view.FindViewById<ImageButton>(Resource.Id.projectEstimatePhoto)
				.DisposeWith(ControlReferences.Value);
			photos.AddTouchHighlight(Colors.Orange.ToNative(), Colors.LightGray.ToNative(), 200).DisposeWith(ControlReferences.Value);
			photosTitle = view.FindViewById<TextView>(Resource.Id.projectEstimatePhotoText).DisposeWith(ControlReferences.Value);

			rentarelOperations = view.FindViewById<ImageButton>(Resource.Id.rentarelOeprations).DisposeWith(ControlReferences.Value);
			rentarelOperations.AddTouchHighlight(Colors.Orange.ToNative(), Colors.LightGray.ToNative(), 200).DisposeWith(ControlReferences.Value);

			vehicle = view.FindViewById<ImageButton>(Resource.Id.projectEstimateVehicle)
				.DisposeWith(ControlReferences.Value);
			vehicle.AddTouchHighlight(Colors.Orange.ToNative(), Colors.LightGray.ToNative(), 200).DisposeWith(ControlReferences.Value);

			rateTaxes = view.FindViewById<ImageButton>(Resource.Id.projectEstimateRates)
				.DisposeWith(ControlReferences.Value);
			rateTaxes.AddTouchHighlight(Colors.Orange.ToNative(), Colors.LightGray.ToNative(), 200).DisposeWith(ControlReferences.Value);

			// Insurance and print get Stylize rather than a touch highlight, and they are styled
			// again when re-enabled, because clearing their filter with a transparent color is not
			// enough.
			insuranceImage = view.FindViewById<ImageButton>(Resource.Id.projectEstimateInsurance)
				.Stylize().DisposeWith(ControlReferences.Value);

			notesImage = view.FindViewById<ImageButton>(Resource.Id.projectEstimateNotes)
				.DisposeWith(ControlReferences.Value);
			notesImage.AddTouchHighlight(Colors.Orange.ToNative(), Colors.LightGray.ToNative(), 200).DisposeWith(ControlReferences.Value);
			notesTitle = view.FindViewById<TextView>(Resource.Id.projectEstimateNotesText).DisposeWith(ControlReferences.Value);

			emailImage = view.FindViewById<ImageButton>(Resource.Id.projectEstimateEmail)
				.DisposeWith(ControlReferences.Value);
			emailImage.AddTouchHighlight(Colors.Orange.ToNative(), Colors.LightGray.ToNative(), 200).DisposeWith(ControlReferences.Value);
			emailTitle = view.FindViewById<TextView>(Resource.Id.projectEstimateEmailText).DisposeWith(ControlReferences.Value);

			laborHours = view.FindViewById<TextView>(Resource.Id.totalLaborHours).DisposeWith(ControlReferences.Value);
			partsPrice = view.FindViewById<TextView>(Resource.Id.totalPartsPrice).DisposeWith(ControlReferences.Value);
			rentarelTotalPrice = view.FindViewById<TextView>(Resource.Id.rentarelTotalPrice).DisposeWith(ControlReferences.Value);
			currentTotal = view.FindViewById<TextView>(Resource.Id.totalRepairPrice).DisposeWith(ControlReferences.Value);
			partsPriceTitle = view.FindViewById<TextView>(Resource.Id.totalPartsPriceText).DisposeWith(ControlReferences.Value);
			supplementTitle = view.FindViewById<TextView>(Resource.Id.supplementNumberTitle).DisposeWith(ControlReferences.Value);

			roStatus = view.FindViewById<ImageView>(Resource.Id.roStatus).DisposeWith(ControlReferences.Value);

			// Starts hidden so the export buttons do not flash on screen before the estimate has
			// loaded.
			exportButtons = view.FindViewById<LinearLayout>(Resource.Id.buttonExports);
			exportButtons.Visibility = ViewStates.Gone;

			buttonCccExport = view.FindViewById<Button>(Resource.Id.buttonCccExport);
			buttonAudatexExport = view.FindViewById<Button>(Resource.Id.buttonAudatexExport);

			printImage = view.FindViewById<ImageButton>(Resource.Id.projectEstimatePrint)
				.Stylize().DisposeWith(ControlReferences.Value);

			// The orange fill applies while the button is enabled and the disabled style applies
			// otherwise.
			createInvoice = view.FindViewById<StateButton>(Resource.Id.createEditInvoiceButton).DisposeWith(ControlReferences.Value);
			createInvoice.StylizeButtonNormal = ButtonThemes.StylizeButtonOrangeFill;
			createInvoice.StylizeButtonDisabled = ButtonThemes.StylizeButtonDisabled;
		}

		bool shouldNavigateToVehicle;

		/// <summary>
		/// Every subscription is added to ControlBindings so they all end together, and each one
		/// moves to the main thread before it touches a view.
		/// </summary>
		protected override void BindControls()
		{
			// Updates the lock icon when the base reports that the options menu has been created,
			// or when IsLocked changes. Events that arrive before lockEstimate exists are dropped;
			// the next menu-created event then sets the correct icon.
			this.WhenAnyObservable(x => x.CreateOptionsMenuCompleted)
				.Merge(
					this.WhenAny(x => x.ViewModel.IsLocked, (_) => Unit.Default)
				)
				.Where(x => lockEstimate != null)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
					{
						lockEstimate.SetIcon(ViewModel.IsLocked ? Resource.Drawable.EstimateLocked : Resource.Drawable.EstimateUnlocked);
					}).DisposeWith(ControlBindings.Value);

			// Any change to these four values reruns OnPrepareOptionsMenu through
			// InvalidateOptionsMenu, which updates visibility, enablement and the RO icon.
			this.WhenAnyValue(x => x.ViewModel.RoInspectionVisible, x => x.ViewModel.ROStatus, x => x.ViewModel.FinishedRequiredInfomation, x => x.ViewModel.CreateRoVisible)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
					{
						((Activity)Activity).InvalidateOptionsMenu();
					}).DisposeWith(ControlBindings.Value);

			// DistinctUntilChanged skips repeated (HasInvoice, InvoiceNumber) pairs. Example:
			// (true, 42) gives "View/Edit Invoice #42", and (false, anything) gives "Create New
			// Invoice".
			this.WhenAnyValue(x => x.ViewModel.HasInvoice, x => x.ViewModel.InvoiceNumber)
				.ObserveOn(RxApp.MainThreadScheduler)
				.DistinctUntilChanged()
				.Subscribe(tuple =>
				{
					var invoiceExists = tuple.Item1;
					var invoiceNumber = tuple.Item2;

					if(invoiceExists)
						createInvoice.Text = $"View/Edit Invoice #{ViewModel.InvoiceNumber}";
					else
						createInvoice.Text = "Create New Invoice";
				}).DisposeWith(ControlBindings.Value);

			// A click only runs CreateInvoiceCommand; whether the user views or creates an invoice
			// is decided in the CreateInvoiceCommand subscription below.
			createInvoice.Events().Click.ObserveOn(RxApp.MainThreadScheduler).Subscribe(hasInvoice => { ViewModel.CreateInvoiceCommand.Execute(null); }).DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);
			this.OneWayBind(ViewModel, vm => vm.SupplementFormatted, c => c.supplementTitle.Text).DisposeWith(ControlBindings.Value);
			this.OneWayBind(ViewModel, vm => vm.PhotoCountFormatted, c => c.photosTitle.Text).DisposeWith(ControlBindings.Value);
			this.OneWayBind(ViewModel, vm => vm.NoteCountFormatted, c => c.notesTitle.Text).DisposeWith(ControlBindings.Value);
			this.OneWayBind(ViewModel, vm => vm.ContactCountFormatted, c => c.contactsTitle.Text).DisposeWith(ControlBindings.Value);
			this.OneWayBind(ViewModel, vm => vm.TotalLaborHoursFormatted, c => c.laborHours.Text).DisposeWith(ControlBindings.Value);

			// An empty or null project/site text makes the label Invisible, so it keeps its space
			// in the layout.
			this.WhenAnyValue(x => x.ViewModel.ProjectAndSiteFormatted).ObserveOn(RxApp.MainThreadScheduler).Subscribe(psf =>
				{
					projectAndSiteTitle.Text = psf;
					projectAndSiteTitle.Visibility = !String.IsNullOrEmpty(psf) ? ViewStates.Visible : ViewStates.Invisible;
				}).DisposeWith(ControlBindings.Value);

			this.WhenAnyValue(x => x.ViewModel.Estimate.ShowExportButtons).ObserveOn(RxApp.MainThreadScheduler).Subscribe(show =>
				{
					exportButtons.Visibility = show? ViewStates.Visible : ViewStates.Gone;
				}).DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.TotalPricePartsFormatted, c => c.partsPrice.Text).DisposeWith(ControlBindings.Value);
			this.OneWayBind(ViewModel, vm => vm.TotalRENTARELPriceFormatted, c => c.rentarelTotalPrice.Text).DisposeWith(ControlBindings.Value);
			this.OneWayBind(ViewModel, vm => vm.TotalPartCountFormatted, c => c.partsPriceTitle.Text).DisposeWith(ControlBindings.Value);
			this.OneWayBind(ViewModel, vm => vm.FormattedTotalPriceWithTax, c => c.currentTotal.Text).DisposeWith(ControlBindings.Value);

			this.BindCommand(ViewModel, vm => vm.ContactsCommand, c => c.contacts).DisposeWith(ControlBindings.Value);
			this.BindCommand(ViewModel, vm => vm.PhotosCommand, c => c.photos).DisposeWith(ControlBindings.Value);
			this.BindCommand(ViewModel, vm => vm.OperationsCommand, c => c.rentarelOperations).DisposeWith(ControlBindings.Value);
			this.BindCommand(ViewModel, vm => vm.VehicleCommand, c => c.vehicle).DisposeWith(ControlBindings.Value);
			// Both export buttons share ExportCommand; the parameter factory passes CCCOne or
			// AudatexNexus to tell them apart.
			this.BindCommand(ViewModel, vm => vm.ExportCommand, c => c.buttonCccExport, () => EstimateMileRoExportType.CCCOne).DisposeWith(ControlBindings.Value);
			this.BindCommand(ViewModel, vm => vm.ExportCommand, c => c.buttonAudatexExport, () => EstimateMileRoExportType.AudatexNexus).DisposeWith(ControlBindings.Value);
			this.BindCommand(ViewModel, vm => vm.RatesAndTaxesCommand, c => c.rateTaxes).DisposeWith(ControlBindings.Value);
			this.BindCommand(ViewModel, vm => vm.NotesCommand, c => c.notesImage).DisposeWith(ControlBindings.Value);
			this.BindCommand(ViewModel, vm => vm.InsuranceCommand, c => c.insuranceImage).DisposeWith(ControlBindings.Value);
			this.BindCommand(ViewModel, vm => vm.EmailEstimateCommand, c => c.emailImage).DisposeWith(ControlBindings.Value);
			this.BindCommand(ViewModel, vm => vm.ViewEstimateReportCommand, c => c.printImage).DisposeWith(ControlBindings.Value);

			// Item1 enables most tiles. Operations also needs Item2 (AddOrViewEstimates). Example:
			// (true, false) turns the other tiles on but greys out and disables operations.
			// Disabled tiles get an opaque grey filter; enabled ones get a fully transparent
			// filter, except insurance and print, which are styled again.
			this.WhenAnyValue(x => x.ViewModel.FinishedRequiredInfomation, x => x.ViewModel.AddOrViewEstimates).ObserveOn(RxApp.MainThreadScheduler).Subscribe(data =>
			{
				var enabled = data.Item1;
				var preventSupplements = data.Item2;

				insuranceImage.Enabled = printImage.Enabled =
					contacts.Enabled = photos.Enabled = rateTaxes.Enabled = emailImage.Enabled = notesImage.Enabled = enabled;

				rentarelOperations.Enabled = enabled && preventSupplements;

				if (!enabled)
				{
					contacts.SetColorFilter(Color.Argb(255, 155, 155, 155));
					photos.SetColorFilter(Color.Argb(255, 155, 155, 155));
					rateTaxes.SetColorFilter(Color.Argb(255, 155, 155, 155));
					emailImage.SetColorFilter(Color.Argb(255, 155, 155, 155));
					notesImage.SetColorFilter(Color.Argb(255, 155, 155, 155));
					insuranceImage.SetColorFilter(Color.Argb(255, 155, 155, 155));
					printImage.SetColorFilter(Color.Argb(255, 155, 155, 155));
				}
				else
				{
					contacts.SetColorFilter(Color.Argb(0, 0, 0, 0));
					photos.SetColorFilter(Color.Argb(0, 0, 0, 0));
					rateTaxes.SetColorFilter(Color.Argb(0, 0, 0, 0));
					emailImage.SetColorFilter(Color.Argb(0, 0, 0, 0));
					notesImage.SetColorFilter(Color.Argb(0, 0, 0, 0));
					insuranceImage.Stylize();
					printImage.Stylize();
				}

				if (enabled && preventSupplements)
					rentarelOperations.SetColorFilter(Color.Argb(0, 0, 0, 0));
				else
					rentarelOperations.SetColorFilter(Color.Argb(255, 155, 155, 155));

			}).DisposeWith(ControlBindings.Value);

			// Gone removes the invoice button from the layout entirely while CreateInvoiceVisible
			// is false.
			this.WhenAnyValue(x => x.ViewModel.CreateInvoiceVisible).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isVisible =>
				{
					createInvoice.Visibility = isVisible ? ViewStates.Visible : ViewStates.Gone;
				}).DisposeWith(ControlBindings.Value);

			this.WhenAnyValue(x => x.ViewModel.IsLoading).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isLoading =>
				{
					loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
				}).DisposeWith(ControlBindings.Value);

			// Contacts, insurance and rates open only when EstimateId has a value; otherwise the
			// command's output is dropped and nothing happens.
			this.WhenAnyObservable(x => x.ViewModel.ContactsCommand).Where(vm => ViewModel.EstimateId.HasValue).ObserveOn(RxApp.MainThreadScheduler).Subscribe(result =>
				{
					SwitchToFragment(new EstimateContactContainer(ViewModel.EstimateId.Value));
				}).DisposeWith(ControlBindings.Value);

			// Insurance
			this.WhenAnyObservable(x => x.ViewModel.InsuranceCommand).Where(vm => ViewModel.EstimateId.HasValue).ObserveOn(RxApp.MainThreadScheduler).Subscribe(result =>
				{
					SwitchToFragment(new EditInsurance(ViewModel.EstimateId.Value));
				}).DisposeWith(ControlBindings.Value);

			// If the estimate is locked, the user is asked first: Yes runs LockEstimateCommand and
			// then opens photos, and No stays on this screen. An unlocked estimate opens photos
			// directly. EstimateId.Value must be set.
			this.WhenAnyObservable(x => x.ViewModel.PhotosCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async result =>
				{
					if (ViewModel.IsLocked)
					{
						var alertTask = await ModalAlertDialog.ShowModalAlertViewAsync(Activity,
							Strings.EstimatesMenu_EstimateLockedConfirmationTitle,
							Strings.EstimatesMenu_EstimateLockedConfirmationText,
							Strings.Common_Yes, null, Strings.Common_No, Colors.Orange.ToNative());

						if (alertTask == SelectedModalAlertViewButton.Button1)
						{
							ViewModel.LockEstimateCommand.Execute(null);
							SwitchToFragment(new PhotoListContainer(ViewModel.EstimateId.Value));
						}
						return;
					}
					SwitchToFragment(new PhotoListContainer(ViewModel.EstimateId.Value));
				}).DisposeWith(ControlBindings.Value);

			// Shows an OK-only notice after an export is confirmed; the button pressed is not
			// used.
			this.WhenAnyObservable(x => x.ViewModel.ShowExportConfirmationCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async result =>
				{
					var alertTask = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, null, Strings.AlertMessage_EstimateMenuExportConfirmation, Strings.Common_Ok);
				}).DisposeWith(ControlBindings.Value);

			// OperationsCommand yields a bool, and only true continues. When an invoice exists, a
			// notice that changes won't reach the invoice is awaited first. After that, the same
			// locked-estimate confirmation used for photos decides whether SelectVehiclePanel
			// opens with the status, selected operation and full vehicle price.
			this.WhenAnyObservable(x => x.ViewModel.OperationsCommand).Where(hasAccess => hasAccess).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async result =>
				{
					if (ViewModel.HasInvoice)
					{
						var e = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, null, Strings.AlertMessage_EstimateChangesNotReflectedInInvoice, Strings.Common_Ok);
					}

					if (ViewModel.IsLocked)
					{
						var alertTask = await ModalAlertDialog.ShowModalAlertViewAsync(Activity,
							Strings.EstimatesMenu_EstimateLockedConfirmationTitle,
							Strings.EstimatesMenu_EstimateLockedConfirmationText,
							Strings.Common_Yes, null, Strings.Common_No, Colors.Orange.ToNative());

						if (alertTask == SelectedModalAlertViewButton.Button1)
						{
							ViewModel.LockEstimateCommand.Execute(null);
							SwitchToFragment(new SelectVehiclePanel(ViewModel.EstimateId.Value, ViewModel.ROStatus, ViewModel.SelectedOperation, ViewModel.Estimate.FullVehiclePrice));
						}
					}
					else
						SwitchToFragment(new SelectVehiclePanel(ViewModel.EstimateId.Value, ViewModel.ROStatus, ViewModel.SelectedOperation, ViewModel.Estimate.FullVehiclePrice));


				}).DisposeWith(ControlBindings.Value);

			// When this screen was opened from an invoice, NavigateBackCommand pops back to it;
			// otherwise InvoiceDetails opens for the emitted invoice id.
			this.WhenAnyObservable(x => x.ViewModel.ViewInvoiceCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(invoiceId =>
				{
					if (ViewModel.FromInvoice)
					{
						ViewModel.NavigateBackCommand.Execute(null);
					}
					else
						SwitchToFragment(new InvoiceDetails(invoiceId, true));
				}).DisposeWith(ControlBindings.Value);

			// With an existing invoice, this hands off to ViewInvoiceCommand with InvoiceId.Value.
			// Otherwise, zero contacts stops with an alert, because the invoice screen reads
			// PrimaryContact.Discount.
			this.WhenAnyObservable(x => x.ViewModel.CreateInvoiceCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async estimateId =>
				{
					if (ViewModel.HasInvoice)
					{
						ViewModel.ViewInvoiceCommand.Execute(ViewModel.InvoiceId.Value);
					}
					else 
					{
						if (ViewModel.ContactCount == 0)
						{
							var e = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Contact Missing", "You must have a contact tied to this estimate in order to generate an invoice. Add your contact and you'll be able to generate the invoice.", Strings.Common_Ok);
							return;
						}

						// lockTask starts as Cancel, so an estimate that is already locked skips
						// the prompt, does not run the lock command, and goes straight to
						// InvoicePanels.
						var lockTask = SelectedModalAlertViewButton.Cancel;
						if (!ViewModel.IsLocked)
							lockTask = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Lock Estimate?", "Should the estimate be locked now that an invoice is being generated?", "Lock Estimate", "Do Nothing");

						// Only the "Lock Estimate" choice locks the estimate; "Do Nothing" still
						// continues to the invoice screen.
						if (lockTask == SelectedModalAlertViewButton.Button1)
						{
							ViewModel.LockEstimateCommand.Execute(null);
						}

						SwitchToFragment(new InvoicePanels(ViewModel.EstimateId, ViewModel.TotalPrice, ViewModel.PrimaryContact.Discount));
					}

				}).DisposeWith(ControlBindings.Value);

			// The vehicle tile is not in the enabled/grey set above, and it opens AddEditVehicle
			// with the vehicle, project and site ids, any of which may be null.
			this.WhenAnyObservable(x => x.ViewModel.VehicleCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(
					result =>
					{
						SwitchToFragment(new AddEditVehicle(ViewModel.VehicleId, ViewModel.ProjectId, ViewModel.SiteId));
					}).DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(x => x.ViewModel.RatesAndTaxesCommand).Where(vm => ViewModel.EstimateId.HasValue).ObserveOn(RxApp.MainThreadScheduler).Subscribe(result =>
				{
					SwitchToFragment(new EditRates(ViewModel.EstimateId.Value));
				}).DisposeWith(ControlBindings.Value);


			this.WhenAnyObservable(x => x.ViewModel.NotesCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
				{
					SwitchToFragment(new EstimateNoteList(ViewModel.EstimateId.Value));
				}).DisposeWith(ControlBindings.Value);

			// The export type from ShowEmailExportFlowCommand chooses the email flow; navigation
			// happens in Do, and the empty Subscribe keeps the pipeline running.
			this.WhenAnyObservable(x => x.ViewModel.ShowEmailExportFlowCommand).ObserveOn(RxApp.MainThreadScheduler).Do(exportType =>
				{
					SwitchToFragment(new EmailEstimateContainer(ViewModel.EstimateId.Value, exportType));
				}).Subscribe().DisposeWith(ControlBindings.Value);

			// The email tile uses the other EmailEstimateContainer constructor and passes the lock
			// state instead of an export type.
			this.WhenAnyObservable(x => x.ViewModel.EmailEstimateCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
				{
					SwitchToFragment(new EmailEstimateContainer(ViewModel.EstimateId.Value, ViewModel.IsLocked));
				}).DisposeWith(ControlBindings.Value);



			// Runs after the createRO menu item; ProcessApproveROCommand runs only if the user
			// answers Yes.
			this.WhenAnyObservable(x => x.ViewModel.ApproveROCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async _ =>
				{
					var result = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Are You Sure?", "Do you want to mark this vehicle arrived at shop?", Strings.Common_Yes, null, Strings.Common_No, Colors.Orange.ToNative());

					if (result == SelectedModalAlertViewButton.Button1)
					{
						ViewModel.ProcessApproveROCommand.Execute(null);
					}
				}).DisposeWith(ControlBindings.Value);

			// ProcessApproveROCommand yields whether it succeeded; false shows a save-failed
			// message that points to the network connection.
			this.WhenAnyObservable(x => x.ViewModel.ProcessApproveROCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async success =>
				{
					if (success)
					{
						var a = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, null, Strings.EstimateMenu_VehicleApprovedForRepairs, Strings.Common_Ok);
					}
					else
					{
						var a = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, Strings.Alert_SaveFailed, Strings.AlertMessage_NetworkErrorCheckConnection, Strings.Common_Ok);
					}
				}).DisposeWith(ControlBindings.Value);

			// Also sets the lock icon and dims the item when required information is missing,
			// whenever IsLocked changes after the menu exists.
			this.WhenAnyValue(x => x.ViewModel.IsLocked).ObserveOn(RxApp.MainThreadScheduler).Subscribe(result =>
			{
				if(lockEstimate != null)
				{
					lockEstimate.SetIcon(result ? Resource.Drawable.EstimateLocked : Resource.Drawable.EstimateUnlocked);
					lockEstimate.SetEnabledWithAlpha(ViewModel.FinishedRequiredInfomation);
				}
			}).DisposeWith(ControlBindings.Value);

			// GetImageResource maps the current status to the drawable shown in the roStatus
			// image.
			this.WhenAnyValue(vc => vc.ViewModel.ROStatus)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(rostatus => 
				{
					roStatus.SetImageResource(rostatus.GetImageResource());
				}).DisposeWith(ControlBindings.Value);

			// The supplement label shows only when SupplementDisplay is above zero; zero or less
			// hides it with Gone.
			this.WhenAnyValue(vc => vc.ViewModel.SupplementDisplay)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(supplement => 
				{
					supplementTitle.Visibility = supplement > 0 ? ViewStates.Visible : ViewStates.Gone;
				}).DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(x => x.ViewModel.ViewEstimateReportCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
				{
					SwitchToFragment(new ViewEstimateReport(ViewModel.EstimateId.Value));
				}).DisposeWith(ControlBindings.Value);

			// Steps the RO through its statuses; null status does nothing. Pending or Rejected
			// plus Yes gives Accepted. Accepted then offers ACCEPT (Completed) or REJECT
			// (Rejected, then notes). Completed only shows a message. Each change to ROStatus
			// reruns the menu preparation and the status image binding above.
			this.WhenAnyObservable(vc => vc.ViewModel.ROInspectionCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async _ => 
					{
						if(ViewModel.ROStatus == null)
							return;

						switch (ViewModel.ROStatus.Value)
						{
							case ROStatusType.Pending:
							case ROStatusType.Rejected:
							{
								var notesResult = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, null, Strings.SelectVehiclePanel_VehicleRepairPrompt, Strings.Common_Yes, Strings.Common_Cancel);
								if (notesResult == SelectedModalAlertViewButton.Button1)
								{
									ViewModel.ROStatus = ROStatusType.Accepted;
								}
								break;
							}
							case ROStatusType.Accepted:
							{
								var notesResult = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, null, Strings.SelectVehiclePanel_PanelAccepRejectPrompt, "ACCEPT", "REJECT");
								if (notesResult == SelectedModalAlertViewButton.Button2)
								{
									ViewModel.ROStatus = ROStatusType.Rejected;
									ViewModel.NavigateToNotesCommand.Execute(null);
								}
								else if (notesResult == SelectedModalAlertViewButton.Button1)
								{
									ViewModel.ROStatus = ROStatusType.Completed;
								}
								break;
							}
							case ROStatusType.Completed:
							{
								var notesResult = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, null, "This repair order has been completed.", Strings.Common_Ok);
								break;
							}
						}
					}).DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(vc => vc.ViewModel.NavigateToNotesCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ => 
					{
						// A missing EstimateId becomes -1 for both ids. The last argument is true
						// only when the status is Rejected, as it is right after the REJECT choice
						// above.
						SwitchToFragment(new EstimateNoteList(ViewModel.EstimateId ?? -1, NoteType.Estimate, ViewModel.EstimateId ?? -1, ViewModel.ROStatus == ROStatusType.Rejected && ViewModel.ROStatus.HasValue));
					}).DisposeWith(ControlBindings.Value);


			this.WhenAnyValue(x => x.ViewModel.RoStatusVisible)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ => 
					{
						if(roStatus != null)
							roStatus.Visibility = ViewModel.RoStatusVisible ? ViewStates.Visible : ViewStates.Invisible;
					}).DisposeWith(ControlBindings.Value);

			// The title and message come from the view model; this dialog uses Context rather than
			// Activity.
			this.WhenAnyObservable(x => x.ViewModel.DisplayFreeAccountRestriction).ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(
					async _ =>
					{
						var alertTask = await ModalAlertDialog.ShowModalAlertViewAsync(Context, ViewModel.FreeAccountRestrictionAlertTitle,
							ViewModel.FreeAccountRestrctionMessage,
							Strings.Common_Ok);
					}).DisposeWith(ControlBindings.Value);

			// Pops this fragment's back stack; used by the view-invoice path when this screen was
			// opened from an invoice.
			this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
				{
					this.FragmentManager.PopBackStack();
				}).DisposeWith(ControlBindings.Value);
		}
	}
}
