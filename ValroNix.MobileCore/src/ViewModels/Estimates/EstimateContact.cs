/*
 * Represents one contact linked to an estimate and carries the commands that view, save and delete
 * that link through ValroNixRepository.Current. Saving first creates the estimate when EstimateId
 * is still 0 and records the new id, both here and on the repository's CurrentEstimatesMenu. A
 * successful save or delete then calls InvalidateEstimate for that estimate. ContactTypeFormatted
 * is derived reactively from Contact.ContactTypeId, and IsValid combines loading state with
 * Contact.IsValid.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using Humanizer;
using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.Models.Enums;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class EstimateContact : ViewModelBase<EstimateContact>
    {
        private int _estimateContactId;
        private int _contactId;
        private int _estimateId;
        private int _contactTypeId;
        private string _contactTypeName;
        private bool _isPrimary;
        private Contact _contact;

        private ObservableAsPropertyHelper<string> _contactTypeFormatted;

        public override AbstractValidator<EstimateContact> Validator => null;

        public int EstimateContactId
        {
            get { return _estimateContactId; }
            set
            {
                this.RaiseAndSetIfChanged(ref _estimateContactId, value);
            }
        }

        /// <summary>
        /// Falls back to an empty string until the helper is created in RegisterObservables.
        /// </summary>
        public string ContactTypeFormatted => _contactTypeFormatted?.Value ?? "";

        public int ContactId
        {
            get { return _contactId; }
            set
            {
                this.RaiseAndSetIfChanged(ref _contactId, value);
            }
        }

        public int EstimateId
        {
            get { return _estimateId; }
            set
            {
                this.RaiseAndSetIfChanged(ref _estimateId, value);
            }
        }

        public bool IsPrimary
        {
            get { return _isPrimary; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isPrimary, value);
            }
        }

        public Contact Contact
        {
            get { return _contact; }
            set
            {
                this.RaiseAndSetIfChanged(ref _contact, value);
            }
        }


        /// <summary>
        /// Used when adding a contact to a known estimate. An id of 0 makes the save command create
        /// the estimate first.
        /// </summary>
        public EstimateContact(int estimateId)
        {
            EstimateId = estimateId;
        }

        public EstimateContact()
        {
        }

        public ReactiveCommand<EstimateContact> ViewEstimateContactCommand { get; private set; }
        public ReactiveCommand<bool> SaveEstimateContactCommand { get; private set; }
        public ReactiveCommand<int> DeleteEstimateContactCommand { get; private set; }

        public override string Title => string.Empty;

        protected override void Initialize()
        {
            // Contact starts non-null so the WhenAny chains on Contact.IsValid and
            // Contact.ContactTypeId can subscribe. With ContactTypeId null, the formatted type
            // reads "Unknown".
            Contact = new Contact
            {
                ContactTypeId = null,
            };
        }

        protected override void RegisterObservables()
        {
            // Emits this instance, so a parent list subscribed to the command learns which contact
            // was chosen.
            ViewEstimateContactCommand = ReactiveCommand.CreateAsyncTask(
                async _ => await Task.FromResult(this));

            DeleteEstimateContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var ct = new CancellationTokenSource();
                try
                {
                    IsLoading = true;

                    var taskResult = ValroNixRepository.Current.DeleteEstimateContactAsync(EstimateContactId, ct.Token);
                    // Produces ContactId on success and 0 on failure. The list uses that number to
                    // find the entry to remove.
                    var success = await taskResult ? ContactId : 0;

                    if (success > 0)
                    {
                        await ValroNixRepository.Current.InvalidateEstimate(EstimateId);
                    }

                    return success;
                }
                finally
                {
                    IsLoading = false;
                }
            }
            );

            SaveEstimateContactCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                try
                {
                    IsLoading = true;
                    var cancellationTokenSource = new CancellationTokenSource();

                    // An EstimateId of 0 means no estimate exists yet. An empty Estimate is saved
                    // first, and its returned id is used for both the menu and this contact before
                    // the contact itself is saved.
                    if (EstimateId.Equals(0))
                    {
                        var estimateSaved =
                            await ValroNixRepository.Current.SaveEstimateAsync(
                                new Estimate(), cancellationTokenSource.Token);
                        ValroNixRepository.Current.CurrentEstimatesMenu.EstimateId = estimateSaved.EstimateId;
                        EstimateId = estimateSaved.EstimateId;
                    }

                    var taskResult = ValroNixRepository.Current
                        .SaveEstimateContactAsync(this, cancellationTokenSource.Token);
                    var result = await taskResult;

                    if (result != null)
                    {
                        await ValroNixRepository.Current.InvalidateEstimate(EstimateId);
                    }

                    // A null result from the repository counts as failure. In that case the
                    // estimate is not invalidated and false is returned.
                    return result != null;
                }
                finally
                {
                    IsLoading = false;
                }
            });

            // IsValid is false while loading or while the contact itself is invalid.
            this.WhenAnyValue(l => l.IsLoading, v => v.Contact.IsValid
                , (isLoading, contactIsValid) => !isLoading && contactIsValid)
                .ToProperty(this, v => v.IsValid, out _isValid);

            // A null or undefined ContactTypeId yields "Unknown". Otherwise the ContactTypes
            // member name is humanized in title case, so a PascalCase name becomes separate
            // capitalized words. The subscription is disposed with ViewModelBindings.
            this.WhenAny(
                a => a.Contact.ContactTypeId,
                contactTypeId =>
                    contactTypeId.Value != null && Enum.IsDefined(typeof(ContactTypes), contactTypeId.Value)
                        ? ((ContactTypes) contactTypeId.Value).ToString().Humanize(LetterCasing.Title)
                        : "Unknown")
                .ToProperty(this, vm => vm.ContactTypeFormatted, out _contactTypeFormatted, initialValue: string.Empty)
                .DisposeWith(ViewModelBindings.Value);
        }
    }
}
