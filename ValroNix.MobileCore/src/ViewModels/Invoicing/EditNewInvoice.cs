/*
 * View model for editing a new invoice before it is saved. It loads from an existing invoice id,
 * builds a preview from a quote, or starts from an invoice and server model given by the caller.
 * Text fields are kept in step with numeric values, and edits to the subtotal rebuild a PDF
 * preview through RefreshAsync. InvoiceModel must be set, by the first constructor or by
 * LoadAsync, before RefreshAsync or SaveAsync run, since both write into it.
 * _pdfCancellationTokenSource is shared by all refreshes so that only the newest preview is
 * applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using ReactiveUI;
using Newtonsoft.Json;
using ValroNix.Models;
using ValroNix.Models.Enums;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Exceptions;
using ValroNix.MobileCore.Maps.ModelToViewModel.Accounting;
using ValroNix.API.Client;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Acr.UserDialogs;
using ValroNix.MobileCore.Validators.Invoicing;

namespace ValroNix.MobileCore.ViewModels.Invoicing
{
    public class EditNewInvoice : ViewModelBase<EditNewInvoice>
    {
        /// <summary>
        /// Replaced on every RefreshAsync after the previous source is cancelled, so a preview from
        /// an older refresh that finishes late is dropped.
        /// </summary>
        CancellationTokenSource _pdfCancellationTokenSource = new CancellationTokenSource();

        int _invoiceNumber;
        public int InvoiceNumber
        {
            get { return _invoiceNumber; }
            set { this.RaiseAndSetIfChanged(ref _invoiceNumber, value); }
        }

        /// <summary>
        /// Holds the number from before the latest successful parse of InvoiceNumberField and is
        /// reset to the current number at the end of each RefreshAsync; EditValuesChanged compares
        /// against it.
        /// </summary>
        int _invoiceNumberPreviousEdit;
        public int InvoiceNumberPreviousEdit
        {
            get { return _invoiceNumberPreviousEdit; }
            set { this.RaiseAndSetIfChanged(ref _invoiceNumberPreviousEdit, value); }
        }

        /// <summary>
        /// Text bound to the number input. Text that does not parse as an int leaves InvoiceNumber
        /// unchanged.
        /// </summary>
        string _invoiceNumberField;
        public string InvoiceNumberField
        {
            get { return _invoiceNumberField; }
            set { this.RaiseAndSetIfChanged(ref _invoiceNumberField, value); }
        }

        /// <summary>
        /// Baseline for the subtotal adjustment, set once in LoadAsync from the loaded subtotal.
        /// </summary>
        double? _initialInvoiceSubtotalPrice;
        public double? InitialInvoiceSubtotalPrice
        {
            get { return _initialInvoiceSubtotalPrice; }
            set { this.RaiseAndSetIfChanged(ref _initialInvoiceSubtotalPrice, value); }
        }

        double? _invoiceSubtotalPrice;
        public double? InvoiceSubtotalPrice
        {
            get { return _invoiceSubtotalPrice; }
            set { this.RaiseAndSetIfChanged(ref _invoiceSubtotalPrice, value); }
        }

        double? _invoiceTotalPricePreviousEdit;
        /// <summary>
        /// Set at the end of each RefreshAsync to the subtotal the preview was built from.
        /// </summary>
        public double? InvoiceSubtotalPricePreviousEdit
        {
            get { return _invoiceTotalPricePreviousEdit; }
            set { this.RaiseAndSetIfChanged(ref _invoiceTotalPricePreviousEdit, value); }
        }

        string _invoiceSubtotalPriceField;
        /// <summary>
        /// Text bound to the subtotal input. Empty or unparsable text sets InvoiceSubtotalPrice to
        /// null but keeps the typed text.
        /// </summary>
        public string InvoiceSubtotalPriceField
        {
            get { return _invoiceSubtotalPriceField; }
            set { this.RaiseAndSetIfChanged(ref _invoiceSubtotalPriceField, value); }
        }

        double? _invoiceDiscount;
        /// <summary>
        /// Stored as a fraction while InvoiceDiscountField holds a percent: a field of "15" gives
        /// 0.15, and 0.15 shows as "15".
        /// </summary>
        public double? InvoiceDiscount
        {
            get { return _invoiceDiscount; }
            set { this.RaiseAndSetIfChanged(ref _invoiceDiscount, value); }
        }

        double? _invoiceDiscountPreviousEdit;
        public double? InvoiceDiscountPreviousEdit
        {
            get { return _invoiceDiscountPreviousEdit; }
            set { this.RaiseAndSetIfChanged(ref _invoiceDiscountPreviousEdit, value); }
        }

        string _invoiceDiscountField;
        public string InvoiceDiscountField
        {
            get { return _invoiceDiscountField; }
            set { this.RaiseAndSetIfChanged(ref _invoiceDiscountField, value); }
        }

        byte[] _pdfContent;
        public byte[] PdfContent
        {
            get { return _pdfContent; }
            set { this.RaiseAndSetIfChanged(ref _pdfContent, value); }
        }

        int _invoiceId;
        public int InvoiceId
        {
            get { return _invoiceId; }
            set { this.RaiseAndSetIfChanged(ref _invoiceId, value); }
        }

        Invoice _invoice;
        public Invoice Invoice
        {
            get { return _invoice; }
            set { this.RaiseAndSetIfChanged(ref _invoice, value); }
        }

        // This is a server model type.
        InvoiceModel _invoiceModel;
        public InvoiceModel InvoiceModel
        {
            get { return _invoiceModel; }
            set { this.RaiseAndSetIfChanged(ref _invoiceModel, value); }
        }

        IEnumerable<int> _invoiceEstimateIds;
        public IEnumerable<int> InvoiceEstimateIds
        {
            get { return _invoiceEstimateIds; }
            set { this.RaiseAndSetIfChanged(ref _invoiceEstimateIds, value); }
        }

        int _quoteId;
        public int QuoteId
        {
            get { return _quoteId; }
            set { this.RaiseAndSetIfChanged(ref _quoteId, value); }
        }

        bool _shouldSave;
        public bool ShouldSave
        {
            get { return _shouldSave; }
            set { this.RaiseAndSetIfChanged(ref _shouldSave, value); }
        }

        /// <summary>
        /// Counts nested saves. Setting true adds one and setting false removes one without going
        /// below zero; IsSaving reads true while the count is above zero. Two true sets and then
        /// one false leave it at 1, so it still reads as saving.
        /// </summary>
        int _isSaving;
        public bool IsSaving
        {
            get { return _isSaving > 0; }
            set { this.RaiseAndSetIfChanged(ref _isSaving, _isSaving + (value ? 1 : (_isSaving > 0 ? -1 : 0))); }
        }

        int _pagePopCount = 1;
        /// <summary>
        /// Set to 3 by the constructor taking an Invoice, 2 for a quote and 1 for an invoice id.
        /// </summary>
        public int PagePopCount
        {
            get { return _pagePopCount; }
            set { this.RaiseAndSetIfChanged(ref _pagePopCount, value); }
        }

        bool _isInitialized;
        public bool IsInitialized
        {
            get { return _isInitialized; }
            set { this.RaiseAndSetIfChanged(ref _isInitialized, value); }
        }

        /// <summary>
        /// Compares the working values with the Invoice they were loaded from or last saved to.
        /// Invoice must not be null when this is read.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return (false
                    || InvoiceNumber != Invoice.Number
                    || InvoiceSubtotalPrice != Invoice.SubtotalPrice
                    || InvoiceDiscount != Invoice.Discount
                );
            }
        }

        /// <summary>
        /// Compares number and discount with their values before the latest edit; the subtotal is
        /// not part of this check.
        /// </summary>
        public bool EditValuesChanged
        {
            get
            {
                return false
                    || InvoiceNumber != InvoiceNumberPreviousEdit
                    || InvoiceDiscount != InvoiceDiscountPreviousEdit;
            }
        }

        readonly EditNewInvoiceValidator _validator = new EditNewInvoiceValidator();
        /// <summary>
        /// Run by SaveAsync against this whole view model before anything is written to the
        /// repository.
        /// </summary>
        public override FluentValidation.AbstractValidator<EditNewInvoice> Validator { get { return _validator; } }

        public override string Title
        {
            get { return "New Invoice"; }
        }

        public bool HasSite { get; set; }

        public ReactiveCommand<bool> LoadCommand { get; private set; }

        public ReactiveCommand<Unit> RefreshPdfCommand { get; private set; }

        public ReactiveCommand<Unit> AddSignatureCommand { get; private set; }

        public ReactiveCommand<bool> SaveCommand { get; private set; }

        public ReactiveCommand<bool> CancelCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Unit> DuplicateInvoiceCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateToEmailCommand { get; private set; }


        /// <summary>
        /// Used when the invoice is already in hand; throws on a null invoice. InvoiceModel is not
        /// checked here, so LoadAsync skips the load by id unless Invoice.InvoiceId is zero or
        /// less.
        /// </summary>
        public EditNewInvoice(Invoice invoice, InvoiceModel invoiceModel, bool shouldSave, bool hasSite)
        {
            if (invoice == null) { throw new ArgumentNullException("invoice"); }

            Invoice = invoice;
            InvoiceModel = invoiceModel;
            ShouldSave = shouldSave;
            PagePopCount = 3;
            HasSite = hasSite;
        }

        /// <summary>
        /// isQuote decides whether the id is read as a QuoteId or an InvoiceId. Null estimate ids
        /// become an empty sequence, and this path always saves.
        /// </summary>
        public EditNewInvoice(int invoiceOrQuoteId, bool isQuote, IEnumerable<int> invoiceEstimateIds)
        {
            if (isQuote)
            {
                QuoteId = invoiceOrQuoteId;
                PagePopCount = 2;
                InvoiceEstimateIds = invoiceEstimateIds ?? Enumerable.Empty<int>();
            }
            else
            {
                InvoiceId = invoiceOrQuoteId;
                PagePopCount = 1;
            }

            ShouldSave = true;
        }

        protected override void Initialize()
        {
            // Written to the field, not the property, so no change notification is raised.
            _invoice = new Invoice();
        }

        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => { return await LoadAsync(); });
            RefreshPdfCommand = ReactiveCommand.CreateAsyncTask(async _ => { await RefreshAsync(); });
            // These commands finish at once with no work of their own; SaveAsync executes
            // DuplicateInvoiceCommand when the repository reports a duplicate number.
            AddSignatureCommand = ReactiveCommand.CreateAsyncTask(_ => { return Task.FromResult(Unit.Default); });
            // Enabled only while IsLoading is false. It refreshes the preview first so the model
            // carries current totals, then saves and returns the save result.
            SaveCommand = ReactiveCommand.CreateAsyncTask(this.WhenAnyValue(x => x.IsLoading).Select(isLoading => { return !isLoading; }), async _ => { await RefreshAsync(); return await SaveAsync(); });
            // The result is HasChanges as it stands when the command runs.
            CancelCommand = ReactiveCommand.CreateAsyncTask(_ => { return Task.FromResult(HasChanges); });
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(_ => { return Task.FromResult(Unit.Default); });
            NavigateToEmailCommand = ReactiveCommand.CreateAsyncTask(_ => { return Task.FromResult(Unit.Default); });
            DuplicateInvoiceCommand = ReactiveCommand.CreateAsyncTask(_ => { return Task.FromResult(Unit.Default); });

            // On a valid int, the old number is stored as the previous edit before the new one is
            // set. Typing "8" over 7 gives InvoiceNumberPreviousEdit 7 and InvoiceNumber 8; the
            // field is then written back as "8", which is unchanged, so no loop follows.
            this.WhenAnyValue(vm => vm.InvoiceNumberField).Subscribe((numberField) => {
                int number;
                if (int.TryParse(numberField, out number))
                {
                    InvoiceNumberPreviousEdit = InvoiceNumber;
                    InvoiceNumber = number;
                }
            });

            // Writes the number back as text so the field matches values set by loading or saving.
            this.WhenAnyValue(vm => vm.InvoiceNumber).Subscribe((number) => {
                InvoiceNumberField = number.ToString();
            });

            // Parses the subtotal text; anything unparsable, including empty text, clears the
            // subtotal to null.
            this.WhenAnyValue(vm => vm.InvoiceSubtotalPriceField).Subscribe((totalPriceField) =>
            {
                double totalPrice;
                if (double.TryParse(totalPriceField, out totalPrice))
                {
                    InvoiceSubtotalPrice = totalPrice;
                }
                else
                {
                    InvoiceSubtotalPrice = null;
                }
            });

            // Gets the previous and current subtotal as a pair. A new value is shown with two
            // decimals, so 12.5 becomes "12.50"; that text parses back to 12.5, and the repeated
            // value stops the cycle. A preview is rebuilt only when the value really changed and
            // loading has finished.
            this.WhenAnyValue(vm => vm.InvoiceSubtotalPrice).PairWithPrevious().Subscribe(async (previousAndCurrent) => {
                double? previousPrice = previousAndCurrent.Item1;
                double? currentPrice = previousAndCurrent.Item2;

                if (currentPrice.HasValue)
                {
                    var currentPriceValue = currentPrice.Value;
                    InvoiceSubtotalPriceField = currentPriceValue.ToString("F"); 
                }

                if (previousPrice != currentPrice && IsInitialized)
                {
                    await RefreshAsync();
                }
            });

            // Turns a percent into a fraction rounded to four places: "12.5" gives 0.125 and
            // "33.333" gives 0.3333. Unparsable text sets the discount to null without touching
            // InvoiceDiscountPreviousEdit.
            this.WhenAnyValue(vm => vm.InvoiceDiscountField).Subscribe((discountField) => {
                double discount;
                if (double.TryParse(discountField, out discount))
                {
                    InvoiceDiscountPreviousEdit = InvoiceDiscount;
                    InvoiceDiscount = Math.Round((discount / 100.00), 4);
                }
                else
                {
                    InvoiceDiscount = null;
                }
            });

            // Converts back to a percent rounded to two places, so 0.3333 shows as "33.33". That
            // text parses to the same 0.3333, so the round trip settles. A null discount leaves
            // the typed text in place.
            this.WhenAnyValue(vm => vm.InvoiceDiscount).Subscribe((discount) => {
                if (discount.HasValue)
                {
                    InvoiceDiscountField = Math.Round((discount.Value * 100.00), 2).ToString();
                }
            });
        }

        /// <summary>
        /// Fills Invoice and InvoiceModel, copies their values into the working properties, and
        /// fetches a PDF. It returns false only when no Invoice is available. The finally block
        /// marks the view model initialized even when an exception is thrown, so later subtotal
        /// edits will trigger refreshes.
        /// </summary>
        protected async Task<bool> LoadAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                IsLoading = true;

                InvoicePreview pdfContent;
                if (Invoice == null || Invoice.InvoiceId <= 0)
                {

                    // The server model is loaded by id only when no saved invoice was given and an
                    // InvoiceId was passed in.
                    if (InvoiceId > 0)
                    {
                        InvoiceModel = await ValroNixRepository.Current.LoadInvoiceModel(InvoiceId, cancellationToken);
                        Invoice = new InvoiceModelToInvoice().Map(InvoiceModel);
                    }
                }

                // For a quote, a preview model is requested from the server and mapped.
                // Invoice.SubtotalPrice is then set to the override so the working subtotal starts
                // from it.
                if (QuoteId > 0)
                {
                    InvoiceModel = await ValroNixRepository.Current.PreviewInvoiceFromQuote(QuoteId, cancellationToken);
                    // The override subtotal prefers the per-vehicle subtotal and falls back to the
                    // plain subtotal when that has no value. It is what is saved, so it is also the
                    // subtotal shown and previewed.
                    InvoiceModel.SubtotalOverridePrice =
                        InvoiceModel.PerVehicleSubtotalPrice.HasValue ? InvoiceModel.PerVehicleSubtotalPrice : InvoiceModel.SubtotalPrice;
                    Invoice = new InvoiceModelToInvoice().Map(InvoiceModel);
                    Invoice.SubtotalPrice = InvoiceModel.SubtotalOverridePrice;
                }

                if (Invoice == null)
                {
                    return false;
                }

                // These assignments happen before IsInitialized is set, so the subtotal
                // subscription does not start a refresh during loading.
                InvoiceNumber = Invoice.Number;
                InvoiceSubtotalPrice = Invoice.SubtotalPrice;
                // This is the baseline for PriceOverrideRentarelAdjustment. It is captured only here,
                // so later edits are measured against the loaded subtotal.
                InitialInvoiceSubtotalPrice = InvoiceSubtotalPrice;
                InvoiceDiscount = Invoice.Discount;

                // An invoice that already has a PDF location has its document downloaded;
                // otherwise a preview is built, from the server model for a quote or from Invoice
                // for the rest.
                if (Invoice.PdfUrl != null)
                {
                    pdfContent = new InvoicePreview { PDF = await ValroNixRepository.Current.GetInvoicePdf(Invoice.PdfUrl) };
                }
                else
                {
                    pdfContent = QuoteId > 0
                               ? await ValroNixRepository.Current.CreateAndGetInvoicePreview(InvoiceModel, cancellationToken)
                               : await ValroNixRepository.Current.CreateAndGetInvoicePreview(Invoice, cancellationToken);
                }

                // The preview's remote path is stored on the model so a later save refers to the
                // same document.
                if (pdfContent != null)
                {
                    if (InvoiceModel != null)
                    {
                        InvoiceModel.PdfUrl = pdfContent.RemotePath;
                    }

                    PdfContent = pdfContent.PDF;
                }

                return true;
            }
            finally
            {
                IsLoading = false;
                IsInitialized = true;
            }
        }

        /// <summary>
        /// Copies the working values into InvoiceModel, validates, and saves when ShouldSave is
        /// true. It returns true on success, and also when ShouldSave is false, in which case only
        /// the model is updated.
        /// </summary>
        protected async Task<bool> SaveAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                IsSaving = true; 

                InvoiceModel.Number = InvoiceNumber;
                InvoiceModel.SubtotalPrice = InvoiceSubtotalPrice;
                InvoiceModel.Discount = InvoiceDiscount;

                // For invoices tied to an estimate, the edited subtotal becomes the override. The
                // adjustment is the loaded subtotal minus the override: a load of 100 edited to 80
                // gives 20. A null value on either side counts as 0.
                if (Invoice.EstimateId != null)
                {
                    InvoiceModel.SubtotalOverridePrice = InvoiceSubtotalPrice;
                    InvoiceModel.PriceOverrideRentarelAdjustment = (InitialInvoiceSubtotalPrice.GetValueOrDefault(0.00) - InvoiceModel.SubtotalOverridePrice.GetValueOrDefault(0.00));
                }

                InvoiceModel.RefreshTotals();

                var validation = _validator.Validate(this);
                if (validation.IsValid == false)
                {
                    // Raises a user-facing error and waits for it to be handled before reporting
                    // failure.
                    await UserError.Throw(new UserError("The values you entered are invalid. Please correct and try again.")).GetAwaiter();
                    return false;
                }

                if (ShouldSave)
                {
                    Invoice invoice = null;
                    try
                    {
                        // The override replaces the subtotal just before sending. For an invoice
                        // without an estimate, the override keeps whatever value the model already
                        // held.
                        InvoiceModel.SubtotalPrice = InvoiceModel.SubtotalOverridePrice;
                        invoice = await ValroNixRepository.Current.SaveInvoice(InvoiceModel, cancellationToken);
                    }
                    catch (DuplicateInvoiceNumberException)
                    {
                        // A duplicate number is reported through DuplicateInvoiceCommand instead
                        // of an exception, and the save counts as failed.
                        DuplicateInvoiceCommand.Execute(null);
                        return false;
                    }

                    if (invoice == null)
                    {
                        return false;
                    }

                    // Replacing Invoice with the saved result makes HasChanges compare against
                    // what was stored.
                    Invoice = invoice;
                }

                return true;
            }
            finally
            {
                IsSaving = false;
            }
        }

        /// <summary>
        /// Rebuilds the PDF preview from the current values. Each call cancels the previous call's
        /// token first, so when refreshes overlap only the newest one applies its result. Unlike
        /// SaveAsync, it copies the subtotal into the model only through the estimate override.
        /// </summary>
        protected async Task RefreshAsync()
        {
            var pdfToken = CancellationToken.None;
            try
            {
                IsLoading = true;

                if (!_pdfCancellationTokenSource.Token.IsCancellationRequested)
                {
                    if (_pdfCancellationTokenSource.Token.CanBeCanceled)
                    {
                        _pdfCancellationTokenSource.Cancel();
                    }
                }
                _pdfCancellationTokenSource = new CancellationTokenSource();
                pdfToken = _pdfCancellationTokenSource.Token;

                InvoiceModel.Number = InvoiceNumber;
                InvoiceModel.Discount = InvoiceDiscount;

                if (Invoice.EstimateId != null)
                {
                    InvoiceModel.SubtotalOverridePrice = InvoiceSubtotalPrice;
                    InvoiceModel.PriceOverrideRentarelAdjustment = (InitialInvoiceSubtotalPrice.GetValueOrDefault(0.00) - InvoiceModel.SubtotalOverridePrice.GetValueOrDefault(0.00));
                }

                InvoiceModel.RefreshTotals();

                var pdfContent = await ValroNixRepository.Current.CreateAndGetInvoicePreview(InvoiceModel, pdfToken);

                // The result is dropped if a newer refresh cancelled this one while the preview
                // was being built.
                if (pdfContent != null && !pdfToken.IsCancellationRequested)
                {
                    if (InvoiceModel != null)
                    {
                        InvoiceModel.PdfUrl = pdfContent.RemotePath;
                    }
                    
                    PdfContent = pdfContent.PDF;
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation of this refresh's own token is expected and swallowed; any other
                // OperationCanceledException is rethrown.
                if (!pdfToken.IsCancellationRequested)
                {
                    throw;
                }
            }
            finally
            {
                // Runs whether the refresh succeeded, was cancelled or threw, so the previous-edit
                // values always match what the last refresh attempted.
                InvoiceNumberPreviousEdit = InvoiceNumber;
                InvoiceDiscountPreviousEdit = InvoiceDiscount;
                InvoiceSubtotalPricePreviousEdit = InvoiceSubtotalPrice;

                IsLoading = false;
            }
        }
    }
}
