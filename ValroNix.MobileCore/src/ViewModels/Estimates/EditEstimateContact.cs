/*
 * Edits one contact attached to an estimate. It wraps an EstimateContact, loads the contact-type
 * and user-classification lists for pickers, and hands saving off to that contact's own
 * SaveEstimateContactCommand. A successful save then fires NavigateBackCommand. Two subscriptions
 * keep a percent text field in sync with the contact's fractional Discount. IsValid and IsLoading
 * follow the wrapped contact and this view model's own loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.Models.Enums;
using ReactiveUI;
using EstimateContact = ValroNix.MobileCore.ViewModels.Estimates.EstimateContact;
using ValroNix.MobileCore.Values;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class EditEstimateContact : ViewModelBase<EditEstimateContact>
    {
        private EstimateContact _estimateContact;
        private string _discountField;
        /// <summary>
        /// Counter behind IsSaving rather than a flag, so overlapping saves can be tracked; any
        /// value above zero means saving.
        /// </summary>
        private int _isSaving;

        public override AbstractValidator<EditEstimateContact> Validator => null;

        public override string Title => Strings.EditContact_Title_Add;

        public EstimateContact EstimateContact
        {
            get { return _estimateContact; }
            set { this.RaiseAndSetIfChanged(ref _estimateContact, value); }
        }

        public string DiscountField
        {
            get { return _discountField; }
            set { this.RaiseAndSetIfChanged(ref _discountField, value); }
        }

        public bool IsSaving
        {
            get { return _isSaving > 0; }
            // Setting true adds 1; setting false subtracts 1 only while the counter is above zero,
            // so it never goes negative. Example: true, true, false leaves 1, and IsSaving still
            // reads true.
            set { this.RaiseAndSetIfChanged(ref _isSaving, _isSaving + (value ? 1 : _isSaving > 0 ? -1 : 0)); }
        }

        public ReactiveList<UserClassification> UserClassificationsForDisplay { get; private set; }

        public ReactiveCommand<Unit> LoadCommand { get; private set; }
        public ReactiveCommand<bool> SaveContactCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        public ReactiveList<ContactTypeViewModel> ContactTypesForDisplay { get; private set; }

        /// <summary>
        /// A null estimateContact keeps the default contact. isOnlyContact only ever turns
        /// IsPrimary on; it never clears an IsPrimary already set.
        /// </summary>
        public EditEstimateContact(EstimateContact estimateContact, bool isOnlyContact = false)
        {
            if (estimateContact != null)
            {
                // Relies on EstimateContact already holding an instance, which Initialize assigns.
                EstimateContact.Remap(estimateContact);
            }

            EstimateContact.IsPrimary = EstimateContact.IsPrimary || isOnlyContact;
        }

        private Estimate _estimate { get; set; }

        #region ViewModel

        protected override void Initialize()
        {
            EstimateContact = new EstimateContact();
            UserClassificationsForDisplay = new ReactiveList<UserClassification>();
            ContactTypesForDisplay = new ReactiveList<ContactTypeViewModel>();
        }

        protected override void RegisterObservables()
        {
            // Each time a new EstimateContact is assigned, its IsValid and IsLoading are re-bound
            // onto this view model.
            this.WhenAnyValue(vm => vm.EstimateContact).Subscribe(c =>
            {
                c.WhenAnyValue(ec => ec.IsValid).ToProperty(this, v => v.IsValid, out _isValid);
                c.WhenAnyValue(ec => ec.IsLoading).Subscribe(isLoading =>
                {
                    IsLoading = isLoading;
                });
            });

            // The can-execute observable is the negation of this command's own IsExecuting, so a
            // second load cannot start while one is running.
            LoadCommand = ReactiveCommand.CreateAsyncTask(
                this.WhenAnyObservable(x => x.LoadCommand.IsExecuting).Select(isExecuting => !isExecuting),
                async obj => {
                    try
                    {
                        IsLoading = true;
                        var ct = new CancellationTokenSource();

                        // Both requests start before either is awaited, so they run in parallel;
                        // Task.WhenAll then waits for both, and .Result below does not block.
                        var userClassificationsTask = ValroNixRepository.Current.LoadUserClassificationsAsync(ct.Token);
                        var contactTypesTask = ValroNixRepository.Current.LoadContactTypes(ct.Token);

                        await Task.WhenAll(
                            contactTypesTask,
                            userClassificationsTask);

                        // With notifications suppressed, each list raises a single reset when its
                        // using block ends, instead of one event per cleared or added item.
                        using (ContactTypesForDisplay.SuppressChangeNotifications())
                        using (UserClassificationsForDisplay.SuppressChangeNotifications())
                        {
                            ContactTypesForDisplay.Clear();
                            ContactTypesForDisplay.AddRange(contactTypesTask.Result);

                            UserClassificationsForDisplay.Clear();
                            UserClassificationsForDisplay.AddRange(userClassificationsTask.Result);
                        }
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                });

            SaveContactCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                try
                {
                    IsSaving = true;

                    // Navigation back happens only when the inner save reports true; a false
                    // result keeps the user on the page and is returned as false.
                    if (await EstimateContact.SaveEstimateContactCommand.ExecuteAsync())
                    {
                        NavigateBackCommand.Execute(null);
                        return true;
                    }
                    return false;
                }
                finally
                {
                    IsSaving = false;
                }
            });

            // Does no work and just emits Unit; it acts as a signal that subscribers of this
            // command react to.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));

            // Combines loading state with the contact's validity: IsValid is true only when not
            // loading and EstimateContact.IsValid is true.
            this.WhenAnyValue(l => l.IsLoading, v => v.EstimateContact.IsValid,
                (isLoading, estimateContactIsValid) => !isLoading && estimateContactIsValid)
                .ToProperty(this, v => v.IsValid, out _isValid);

            // Discount is a fraction, while the field shows a percent with two decimals. For
            // example, 0.1234 displays as "12.34". A null discount leaves the field unchanged.
            this.WhenAnyValue(vm => vm.EstimateContact.Contact.Discount).Subscribe(discount =>
            {
                if (discount != null)
                {
                    DiscountField = Math.Round(discount.Value * 100, 2).ToString();
                }
            });

            // Turns the typed percent back into a fraction rounded to four places, for example
            // "7.5" becomes 0.075. Empty or unparsable text sets Discount to null. Parsing uses
            // the current culture, and the two subscriptions feed each other until the values
            // match.
            this.WhenAnyValue(vm => vm.DiscountField).Subscribe(discountText =>
            {
                if (string.IsNullOrEmpty(discountText))
                {
                    EstimateContact.Contact.Discount = null;
                }

                double discountValue;

                if (double.TryParse(discountText, out discountValue))
                {
                    EstimateContact.Contact.Discount = Math.Round(discountValue / 100, 4);
                }
                else
                {
                    EstimateContact.Contact.Discount = null;
                }
            });
        }

        #endregion ViewModel
    }
}
