/*
 * Holds one quote being edited: its contact, a ReactiveList of Estimate items and the prices that
 * roll up from them. Reactive subscriptions keep derived values in step. Choosing a Contact fills
 * ContactId and Name. List changes and PerVehiclePrice changes push the per-vehicle price into the
 * estimates and recompute TotalPrice. HasMinimumValues becomes true once there is at least one
 * estimate and a contact with a positive ID. The accept and delete commands only emit QuoteId.
 */
using System;
using System.Linq;
using ReactiveUI;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Validators.Quotes;
using System.Reactive;
using System.Threading.Tasks;
using System.Reactive.Linq;
using ValroNix.MobileCore.ViewModels.Contacts;
using System.Reactive.Subjects;
using System.Collections.Specialized;
using Humanizer;
using ValroNix.MobileCore.ViewModels.Estimates;

namespace ValroNix.MobileCore.ViewModels.Quotes
{
    public class Quote : ViewModelBase<Quote>
    {
        int _quoteId;
        ObservableAsPropertyHelper<string> _title;
        int _number;
        string _name;
        int _contactId;
        Contact _contact;
        bool _isInvoiced;
        bool _isVoided;
        int _vehicleCount;
        double? _perVehiclePrice;
        double? _totalPrice;
        string _signatureUrl;
        DateTimeOffset _createdDate;
        DateTimeOffset? _sentDate;
        ObservableAsPropertyHelper<bool> _hasMinimumValues;

        public int QuoteId 
        {
            get { return _quoteId; }
            set { this.RaiseAndSetIfChanged(ref _quoteId, value); }
        }

        public override string Title { get { return _title?.Value ?? string.Empty; } }

        public override AbstractValidator<Quote> Validator { get { return quoteValidator; } }

        public int Number 
        {
            get { return _number; } 
            set { this.RaiseAndSetIfChanged(ref _number, value); }
        }

        public string Name 
        {
            get { return _name; } 
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        public int ContactId 
        {
            get { return _contactId; } 
            set { this.RaiseAndSetIfChanged(ref _contactId, value); }
        }

        public Contact Contact 
        {
            get { return _contact; } 
            set { this.RaiseAndSetIfChanged(ref _contact, value); }
        }

        public bool IsInvoiced 
        {
            get { return _isInvoiced; } 
            set { this.RaiseAndSetIfChanged(ref _isInvoiced, value); }
        }

        public bool IsVoided 
        {
            get { return _isVoided; } 
            set { this.RaiseAndSetIfChanged(ref _isVoided, value); }
        }

        public int VehicleCount 
        {
            get { return _vehicleCount; } 
            set { this.RaiseAndSetIfChanged(ref _vehicleCount, value); }
        }

        public double? PerVehiclePrice 
        {
            get { return _perVehiclePrice; } 
            set { this.RaiseAndSetIfChanged(ref _perVehiclePrice, value); }
        }

        public double? TotalPrice 
        {
            get { return _totalPrice; } 
            set { this.RaiseAndSetIfChanged(ref _totalPrice, value); }
        }

        public string SignatureUrl 
        {
            get { return _signatureUrl; } 
            set { this.RaiseAndSetIfChanged(ref _signatureUrl, value); }
        }

        public DateTimeOffset CreatedDate
        {
            get { return _createdDate; } 
            set { this.RaiseAndSetIfChanged(ref _createdDate, value); }
        }

        public DateTimeOffset? SentDate 
        {
            get { return _sentDate; } 
            set { this.RaiseAndSetIfChanged(ref _sentDate, value); }
        }

        /// <summary>
        /// Backed by the helper created in RegisterObservables; reading it before that helper
        /// exists dereferences a null field.
        /// </summary>
        public bool HasMinimumValues { get { return _hasMinimumValues.Value; } }

        public ReactiveList<Estimate> Estimates { get; private set; }

        public ReactiveCommand<int> AcceptCommand { get; private set; }

        public ReactiveCommand<int> DeleteCommand { get; private set; }

        /// <summary>
        /// Starts the quote with an empty Contact and an empty estimate list. The Contact
        /// subscription reads c.ContactId without a null check, so Contact must not be set to null.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            Contact = new Contact();
            Estimates = new ReactiveList<Estimate>();
        }

        protected override void RegisterObservables() 
        {
            // Returns the current QuoteId without doing anything else; DeleteCommand below behaves
            // the same way.
            AcceptCommand = ReactiveCommand.CreateAsyncTask(async _ =>
                {
                    return await Task.FromResult(QuoteId);
                });   

            DeleteCommand = ReactiveCommand.CreateAsyncTask(async _ =>
                {
                    return await Task.FromResult(QuoteId);
                });

            this.WhenAnyValue(vm => vm.Contact).Subscribe(c =>
                {
                    ContactId = c.ContactId;
                    // Name prefers CompanyName. When CompanyName is null or empty, the first and
                    // last names are joined with a space, so FirstName "A" and LastName "B" give
                    // "A B", and two missing names give a single space.
                    Name = !string.IsNullOrEmpty(c.CompanyName) ? 
                        c.CompanyName : "{0} {1}".FormatWith(c.FirstName, c.LastName);
                });

            // Handles every change action, including removals and resets, which the later Changed
            // subscription ignores.
            this.WhenAnyObservable(x => x.Estimates.Changed).Subscribe(_ =>
                {
                    // The total is the sum of each estimate's TotalPriceWithTax, and it is 0
                    // rather than null when there are no estimates. It is recomputed when the list
                    // itself changes or the per-vehicle price changes, not when another price inside
                    // an estimate changes.
                    TotalPrice = Estimates.Any() ? Estimates.Sum(e => e.TotalPriceWithTax) : (double?) 0;
                });

            // Watches Contact.ContactId rather than the quote's own ContactId property and starts
            // as false. With two estimates and contact ID 7 it is true; with ID 0 or no estimates
            // it is false.
            this.WhenAnyValue(x => x.Estimates.IsEmpty, x => x.Contact.ContactId,
                              (isEmpty, contactId) => !isEmpty && contactId > 0)
                .ToProperty(this, x => x.HasMinimumValues, out _hasMinimumValues, false, null);

             // Skipped while the list is empty, so a price set before any estimate exists only
             // reaches estimates when they are added. A null price is also pushed to every
             // estimate.
             this.WhenAnyValue(x => x.PerVehiclePrice)
                .Where(x => Estimates != null && Estimates.Any())
                .Subscribe(pvp =>
                    {
                        foreach (var estimate in Estimates)
                        {
                            estimate.PerVehiclePrice = pvp;
                        }
                        // Recomputed after every estimate has the new price, so the sum uses it;
                        // for example, totals with tax of 100 and 50.5 give 150.5.
                        TotalPrice = Estimates.Any() ? Estimates.Sum(e => e.TotalPriceWithTax) : (double?) 0;
                    });
            
            // This subscription is registered after the total subscription above. On an add, that
            // one sums first using the new estimate's old price. This one then assigns the quote's
            // PerVehiclePrice and sums again, so the final total reflects the new price.
            this.WhenAnyObservable(x => x.Estimates.Changed).Subscribe(changed =>
                {
                    if (changed.Action == NotifyCollectionChangedAction.Add ||
                        changed.Action == NotifyCollectionChangedAction.Replace)
                    {
                        foreach (var item in changed.NewItems)
                        {
                            // Items that are not Estimate instances are skipped.
                            var estimate = item as Estimate;
                            if (estimate != null)
                            {
                                estimate.PerVehiclePrice = PerVehiclePrice;
                            }
                        }
                        TotalPrice = Estimates.Any() ? Estimates.Sum(e => e.TotalPriceWithTax) : (double?) 0;
                    }
                });
        }

        /// <summary>
        /// Created once per quote by the field initializer, so Validator has a value from
        /// construction onward.
        /// </summary>
        readonly QuoteValidator quoteValidator = new QuoteValidator();
    }
}
