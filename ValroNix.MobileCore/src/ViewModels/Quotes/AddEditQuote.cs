/*
 * Backs a screen for creating or editing a quote: it holds the current Quote, saves and reloads it
 * through ValroNixRepository.Current, and turns the quote's estimates into one or several
 * invoices. The preview, email and single-invoice commands share one sequence: SaveQuote records
 * success in _quoteSaved, and LoadQuote runs only if that save succeeded, replacing Quote with the
 * server copy and refreshing whether invoicing is offered. Several commands finish at once with
 * Unit and do no work here, so executing them only signals their subscribers. Subscriptions set up
 * in RegisterObservables keep QuoteId, CanSave, CreateInvoiceEnabled, the formatted total and the
 * invoice-result texts in step with the quote.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Validators.Quotes;
using ReactiveUI;
using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Estimates;
using EightBot.BigBang.Extensions;
using System.Threading;
using System.Reactive;
using System.Reactive.Linq;
using FluentValidation;
using ValroNix.MobileCore.Exceptions;
using ValroNix.MobileCore.ViewModels.Contacts;

namespace ValroNix.MobileCore.ViewModels.Quotes
{
	public class AddEditQuote : ViewModelBase<AddEditQuote>
	{
		#region Constants

        /// <summary>
        /// Used twice: as the user error when the multi-invoice flow fails, and as
        /// GeneratedInvoicesResult whenever the generated count is 0.
        /// </summary>
        private const string MultipleInvoicesFailure = "Failed to create invoices per vehicle.";

        #endregion

		#region Fields

        /// <summary>
        /// One validator instance per view model, returned through the Validator override.
        /// </summary>
        private readonly AddEditQuoteValidator _addEditQuoteValidator = new AddEditQuoteValidator();
        private bool _isHighlightedEditPerVehicle;
        private int? _quoteId;
		private Quote _quote;
		private bool _createInvoiceEnabled;
		private bool _createInvoiceVisible;
        /// <summary>
        /// Starts false; the two CanSave subscriptions in RegisterObservables overwrite it whenever
        /// the contact or the estimate count changes.
        /// </summary>
        private bool _canSave = false;
        /// <summary>
        /// Shared flag written by SaveQuote and read by the calling command right after the await,
        /// so it only describes the most recent save.
        /// </summary>
        private bool _quoteSaved;
        /// <summary>
        /// Not set directly by the commands; it is derived from GeneratedInvoiceIds by a
        /// subscription, and its changes in turn drive the result text and title.
        /// </summary>
        private int _generatedInvoicesCount;
        private string _generatedInvoicesResult;
        private string _generatedInvoicesResultTitle;
		/// <summary>
		/// Backed by the estimates' CountChanged stream and starts at 0 until the first change
		/// arrives.
		/// </summary>
		private ObservableAsPropertyHelper<int> _quoteEstimateCount;
        private ObservableAsPropertyHelper<string> _totalPriceFormatted;
        private IEnumerable<int> _generatedInvoiceIds;

		#endregion

		#region Properties

        public bool IsHighLightedEditPerVehicle
        {
            get { return _isHighlightedEditPerVehicle; }
            set { this.RaiseAndSetIfChanged(ref _isHighlightedEditPerVehicle, value); }
        }

        public int? QuoteId
        {
            get { return _quoteId; }
            set { this.RaiseAndSetIfChanged(ref _quoteId, value); }
        }

		public Quote Quote
		{
			get { return _quote; }
			set { this.RaiseAndSetIfChanged(ref _quote, value); }
		}

		public bool CreateInvoiceEnabled
		{
			get { return _createInvoiceEnabled; }
			set { this.RaiseAndSetIfChanged(ref _createInvoiceEnabled, value); }
		}

		public bool CreateInvoiceVisible
		{
			get { return _createInvoiceVisible; }
			set { this.RaiseAndSetIfChanged(ref _createInvoiceVisible, value); }
		}

        public bool CanSave
        {
            get { return _canSave; }
            set { this.RaiseAndSetIfChanged(ref _canSave, value); }
        }

        public int GeneratedInvoicesCount
        {
            get { return _generatedInvoicesCount; }
            set { this.RaiseAndSetIfChanged(ref _generatedInvoicesCount, value); }
        }

        public string GeneratedInvoicesResult
        {
            get { return _generatedInvoicesResult; }
            set { this.RaiseAndSetIfChanged(ref _generatedInvoicesResult, value); }
        }

        public string GeneratedInvoicesResultTitle
        {
            get { return _generatedInvoicesResultTitle; }
            set { this.RaiseAndSetIfChanged(ref _generatedInvoicesResultTitle, value); }
        }

        public int QuoteEstimateCount
        {
            get { return _quoteEstimateCount.Value; }
        }

        public string TotalPriceFormatted
        {
            get { return _totalPriceFormatted.Value; }
        }

        /// <summary>
        /// Assigned a materialized list on success and an empty sequence on failure or duplicate
        /// number; null values are filtered out before counting.
        /// </summary>
        public IEnumerable<int> GeneratedInvoiceIds
        {
            get { return _generatedInvoiceIds; }
            set { this.RaiseAndSetIfChanged(ref _generatedInvoiceIds, value); }
        }

        #endregion

        #region ViewModel Members

        public override string Title
        {
            get { return "Add / Edit Quote"; }
        }

        public override AbstractValidator<AddEditQuote> Validator
        {
            get { return _addEditQuoteValidator; }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Completes immediately with Unit, so executing it only notifies subscribers; the view
        /// model does no work for it.
        /// </summary>
        public ReactiveCommand<Unit> EditPerCarCommand { get; private set; }
        public ReactiveCommand<Unit> PreviewQuoteCommand { get; private set; }
        public ReactiveCommand<bool> CreateInvoiceCommand { get; private set; }
        public ReactiveCommand<Unit> CreateMultipleInvoicesCommand { get; private set; }
        public ReactiveCommand<Unit> LoadCommand { get; private set; }
        public ReactiveCommand<Unit> SaveCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

		public ReactiveCommand<Unit> SelectContactCommand { get; private set; }
        public ReactiveCommand<Unit> SelectEstimatesCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateToEmailCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateToInvoicesCommand { get; private set; }

        public ReactiveCommand<Unit> DuplicateInvoiceCommand { get; private set;}
        /// <summary>
        /// Executed by CreateMultipleInvoicesCommand once invoices are saved and
        /// GeneratedInvoiceIds is set, so subscribers can read the ids and count.
        /// </summary>
        public ReactiveCommand<Unit> MultipleInvoicesCreatedCommand { get; private set; }

        public ReactiveCommand<Unit> AddSignatureCommand { get; private set; }

        #endregion

        #region Constructors

        public AddEditQuote()
		{
		}

        /// <summary>
        /// Stores the id so LoadQuote can fetch the quote; a null or non-positive id makes
        /// LoadQuote skip the fetch. Replacing Quote later overwrites QuoteId through the Quote
        /// subscription.
        /// </summary>
        public AddEditQuote(int? quoteId)
		{
			this.QuoteId = quoteId;
        }

        #endregion

        #region Initializers

        protected override void Initialize()
		{
			// Gives bindings and subscriptions a non-null Quote to read before any load replaces
			// it.
			this.Quote = new Quote();
		}

        protected override void RegisterObservables()
        {
            this.EditPerCarCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                return Task.FromResult(Unit.Default);
            });

            this.MultipleInvoicesCreatedCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                return Task.FromResult(Unit.Default);
            });
            
            // Saves first so the preview reflects the current edits, then reloads the server copy
            // only when the save succeeded; IsLoading is reset in finally even if either step
            // throws.
            this.PreviewQuoteCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    this.IsLoading = true;

                    await this.SaveQuote();
                    if (_quoteSaved)
                        await this.LoadQuote();
                }
                finally
                {
                    this.IsLoading = false;
                }
            });

            // Returns false without saving when any estimate already has an invoice, listing each
            // such estimate on its own line with its vehicle description and taxed price; for
            // example two invoiced estimates give two lines after the heading. It also returns
            // false when the save fails, and true only after a successful save and reload.
            this.CreateInvoiceCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    this.IsLoading = true;

                    if (this.Quote.Estimates.Any(e => e.HasInvoice))
                    {
                        var invoiceError = "Cannot create invoice. The following estimates have already been invoiced:\n\n";
                        foreach (var e in this.Quote.Estimates.Where(e => e.HasInvoice))
                            invoiceError += $"{e.VehicleDescriptionFormatted} ({e.DisplayPriceWithTax})\n";

                        await ReactiveUI.UserError.Throw(invoiceError);

                        return false;
                    }

                    await this.SaveQuote();

                    if (!_quoteSaved)
                        return false;

                    await this.LoadQuote();
                }
                finally
                {
                    this.IsLoading = false;
                }

                return true;
            });

            this.SelectContactCommand = ReactiveCommand.CreateAsyncTask(_ => 
            {
                return Task.FromResult(Unit.Default);
            });

            this.SelectEstimatesCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                return Task.FromResult(Unit.Default);
            });

            this.LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => 
            {
                await this.LoadQuote();
            });

            // Routes an AuthenticationException from loading to CatchAndThrowUserError with the
            // authentication-failure title and message.
            this.LoadCommand
                .CatchAndThrowUserError<Unit, AuthenticationException>(title: Strings.Exception_AuthenticationFailureTitle,
                                                                       message: Strings.Exception_AuthenticationFailure);

            // Unlike SaveQuote, a null or non-positive response here shows no error and simply
            // stays on the screen; only a saved quote with a positive id updates QuoteId and
            // triggers NavigateBackCommand.
            this.SaveCommand = ReactiveCommand.CreateAsyncTask( async _ => 
            {
                var tokenSource = new CancellationTokenSource();
                var quote = await ValroNixRepository.Current.SaveQuote(this.Quote, tokenSource.Token);

                if (quote != null && quote.QuoteId > 0)
                {
                    this.QuoteId = quote.QuoteId;
                    this.NavigateBackCommand.Execute(null);
                }
            });

            this.SaveCommand
                .CatchAndThrowUserError<Unit, AuthenticationException>(title: Strings.Exception_AuthenticationFailureTitle,
                                                                       message: Strings.Exception_AuthenticationFailure);

            // The command parameter is cast to double?, so it must be a boxed double or null. The
            // flow previews invoices for all estimate ids, saves them, marks the quote invoiced
            // and saves the quote, then publishes the new invoice ids and fires
            // MultipleInvoicesCreatedCommand.
            this.CreateMultipleInvoicesCommand = ReactiveCommand.CreateAsyncTask(async discountObj =>
            {
                try
                {
                    this.IsLoading = true;

                    double? discount = (double?)discountObj;

                    var tokenSource = new CancellationTokenSource();
                    var preview = await ValroNixRepository.Current.PreviewInvoicesFromEstimates(this.Quote.QuoteId, 
                                                                                                 discount, 
                                                                                                 this.Quote.Estimates.Select(est => est.EstimateId).ToList(),
                                                                                                 tokenSource.Token);

                    // A null preview shows the failure message and returns without touching
                    // GeneratedInvoiceIds, so the previous result text stays.
                    if (preview == null)
                    {
                        await ReactiveUI.UserError.Throw(new ReactiveUI.UserError(AddEditQuote.MultipleInvoicesFailure));
                        return await Task.FromResult(Unit.Default);
                    }

                    var invoices = await ValroNixRepository.Current.SaveInvoices(preview);

                    // Null or empty results set GeneratedInvoiceIds to empty, which drives
                    // GeneratedInvoicesCount to 0 and the result text to the failure message.
                    if (invoices == null || !invoices.Any())
                    {
                        await ReactiveUI.UserError.Throw(new ReactiveUI.UserError(AddEditQuote.MultipleInvoicesFailure));
                        this.GeneratedInvoiceIds = Enumerable.Empty<int>();
                        return await Task.FromResult(Unit.Default);
                    }

                    // Set before the quote is saved so the stored quote is flagged as invoiced;
                    // this also feeds the CreateInvoiceEnabled subscription, disabling single
                    // invoicing.
                    this.Quote.IsInvoiced = true;

                    tokenSource = new CancellationTokenSource();
                    await ValroNixRepository.Current.SaveQuote(this.Quote, tokenSource.Token);

                    this.GeneratedInvoiceIds = invoices.Select(x => x.InvoiceId).ToList();

                    this.MultipleInvoicesCreatedCommand.Execute(null);
                }
                catch (DuplicateInvoiceNumberException)
                {
                    this.GeneratedInvoiceIds = Enumerable.Empty<int>();

                    this.DuplicateInvoiceCommand.Execute(null);
                }
                finally
                {
                    this.IsLoading = false;
                }

                return await Task.FromResult(Unit.Default);
            });

            this.NavigateBackCommand = ReactiveCommand.CreateAsyncTask<Unit>(async _ => 
            {
                return await Task.FromResult(Unit.Default);
            });

            // Same save-then-reload sequence as preview, so the email step works from the
            // persisted quote.
            this.NavigateToEmailCommand = ReactiveCommand.CreateAsyncTask(async _ => 
            {
                try
                {
                    this.IsLoading = true;

                    await this.SaveQuote();
                    if (_quoteSaved)
                        await this.LoadQuote();

                    await Task.FromResult(Unit.Default);
                }
                finally
                {
                    this.IsLoading = false;
                }
            });

            this.NavigateToInvoicesCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            this.DuplicateInvoiceCommand = ReactiveCommand.CreateAsyncTask(_ => 
            {
                return Task.FromResult(Unit.Default);
            });

            // Enabled only for a saved quote: a null id compares false with 0, so both null and
            // non-positive ids keep the command disabled.
            this.AddSignatureCommand = ReactiveCommand.CreateAsyncTask(
				this.WhenAnyValue(x => x.QuoteId).Select((int? id) => id > 0 && id != null),
                _ => 
                {
                    return Task.FromResult(Unit.Default);
                    });
		
            // Keeps QuoteId in step with whichever Quote is current; a null Quote or a null
            // QuoteId on it yields 0.
            this.WhenAnyValue(x => x.Quote)
                .Subscribe(quote =>
                {
                    QuoteId = quote?.QuoteId ?? 0;
                });

            this.WhenAnyObservable(vm => vm.Quote.Estimates.CountChanged)
                .ToProperty(this, vm => vm.QuoteEstimateCount, out _quoteEstimateCount, 0);

            // Saving requires a contact, a positive ContactId and at least one estimate. This
            // subscription re-checks on estimate count changes and the next one on contact
            // changes; both apply the same rule on the main thread.
            this.WhenAnyObservable(vm => vm.Quote.Estimates.CountChanged)
                .Where(x => Quote != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(count =>
                {
                    this.CanSave = Quote.Contact != null && Quote.ContactId > 0 && count > 0;
                });

            this.WhenAnyValue(x => x.Quote.Contact)
                .Where(x => Quote != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(contact =>
                {
                    this.CanSave = contact != null && Quote.ContactId > 0 && Quote.Estimates.Count > 0;
                });

            // Shown total: a positive PerVehiclePrice wins and is multiplied by the current
            // estimate count, otherwise TotalPrice is used, and a null result becomes 0. Example:
            // PerVehiclePrice 150 with 3 estimates shows 450 formatted as currency;
            // PerVehiclePrice 0 or null falls back to TotalPrice. Changes to TotalPrice,
            // PerVehiclePrice or the estimate count re-run this.
            this.WhenAnyValue(x => x.Quote.TotalPrice, x => x.Quote.PerVehiclePrice, x => x.QuoteEstimateCount,
            (totalPrice, perVehiclePrice, estimateCount) => ((perVehiclePrice != null && perVehiclePrice.Value > 0) ? perVehiclePrice * this.Quote.Estimates.Count : totalPrice) ?? 0)
                .Select(x => $"{x:C}")
                .ToProperty(this, x => x.TotalPriceFormatted, out _totalPriceFormatted, null);

            // Re-evaluated when Quote is replaced or its invoiced or minimum-values flags change;
            // invoicing is enabled only for a non-null, not yet invoiced quote with minimum
            // values.
            this.WhenAnyValue(x => x.Quote, x => x.Quote.IsInvoiced, x => x.Quote.HasMinimumValues)
                .Subscribe(obj =>
				{
                    this.CreateInvoiceEnabled = this.Quote != null && !this.Quote.IsInvoiced && this.Quote.HasMinimumValues;
				});

            // Any non-null PerVehiclePrice highlights per-vehicle editing, including 0, whereas
            // the total only switches to per-vehicle pricing for values above 0.
            this.WhenAnyValue(x => x.Quote.PerVehiclePrice, (double? pvp) => pvp != null)
                .Subscribe(hasPerVehiclePrice =>
                {
                    this.IsHighLightedEditPerVehicle = hasPerVehiclePrice;
                });

            this.WhenAnyValue(x => x.GeneratedInvoiceIds)
                .Where(x => x != null)
                .Select( x => x.Count() )
                .Subscribe( generatedInvoicesCount => 
                    {
                        this.GeneratedInvoicesCount = generatedInvoicesCount;
                    });
            
            // Because the count starts at 0, the result texts hold the failure message and error
            // title until invoices are generated; for example 3 ids produce "3 invoices were
            // successfully created!" with the title "Success".
            this.WhenAnyValue(x => x.GeneratedInvoicesCount)
                .Subscribe( count =>
                {
                    if (count == 0)
                    {
                        this.GeneratedInvoicesResult = MultipleInvoicesFailure;
                        this.GeneratedInvoicesResultTitle = Strings.Common_Error;
                    }
                    else
                    {
                        this.GeneratedInvoicesResult = $"{count} invoices were successfully created!";
                        this.GeneratedInvoicesResultTitle = "Success";
                    }
                });
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// A null response from the repository is reported to the user but does not throw to the
        /// caller. Callers such as preview and email skip LoadQuote when the save did not
        /// succeed.
        /// </summary>
        private async Task SaveQuote()
		{
			// A fresh token per call; it is passed to the repository but never cancelled here.
			var tokenSource = new CancellationTokenSource();
			var response = await ValroNixRepository.Current.SaveQuote(this.Quote, tokenSource.Token);
             
            // Set before the error is raised so callers see false even while the user error is
            // being handled.
            _quoteSaved = response != null;
            if (response != null)
                this.QuoteId = response.QuoteId;
            else
                await UserError.Throw("Failed to save Quote.");
		}

		private async Task LoadQuote()
		{
			// A null QuoteId compares false, so unsaved quotes skip the fetch; a null response
			// keeps the current Quote unchanged.
			if (this.QuoteId > 0)
			{
				var tokenSource = new CancellationTokenSource();
				var quote = await ValroNixRepository.Current.LoadQuote(this.QuoteId.Value, tokenSource.Token);
				if (quote != null)
				{
					// Replacing Quote re-triggers the QuoteId, CreateInvoiceEnabled and
					// total-price subscriptions for the loaded data.
					this.Quote = quote;
				}
			}

			// Runs on every load, even when no quote was fetched, so invoice visibility always
			// reflects the current subscription access.
			var estimateInvoiceAllowed = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Estimates_EstimateMenu_Invoice);
			this.CreateInvoiceVisible = estimateInvoiceAllowed;
		}

        #endregion
    }
}
